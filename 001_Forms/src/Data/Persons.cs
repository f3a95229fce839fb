/*
 * Describes a person with id, phone, names, type, roles and status flags, and derives a two-letter
 * abbreviation from the name for display.
 */
using System;
using System.Collections.Generic;

namespace IxroVio.Data
{
    public class Persons
    {
        public int user_id { get; set; }
        public String phone { get; set; } = "";
        public string name { get; set; }
        public string lname { get; set; }
        public int type { get; set; }
        /// <summary>
        /// Takes the first letter of the trimmed name and the letter after its first space,
        /// uppercased: "john smith" gives "JS". With no space IndexOf returns -1, so the first
        /// letter repeats and "anna" gives "AA". A null or empty name throws inside the try and
        /// yields "".
        /// </summary>
        private string GetAbr()
        {
            string a = "";
            try
            {
                string s = this.name.Trim();
                a = s.Substring(0, 1).ToUpper();
                int i = s.IndexOf(" ");
                a += s.Substring(i + 1, 1).ToUpper();
            }
            catch { }

            return a;
        }
        public string abbr
        {
            get
            {

                return GetAbr();
            }
        }

        public System.Windows.Media.Brush color { get; set; }

        public int role { get; set; }

        public List<int> roles = new List<int>();

        public bool not_employee { get; set; }
        public bool disabled { get; set; }



    }
}
