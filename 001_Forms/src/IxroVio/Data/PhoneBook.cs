/*
 * Represents a phone book entry whose extra fields are stored as a key=value; string in data and
 * mirrored into the Data dictionary, both inherited from DataDictionaryClass. ParseData turns the
 * string into the dictionary. SetValue updates the dictionary and rebuilds the string, so Data
 * must be populated, for example by ParseData, before SetValue is called.
 */
using IxroVio.Data.Abstract;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace IxroVio.Data
{
    public class PhoneBook : DataDictionaryClass
    {
        public int user_id { get; set; }
        public int id { get; set; }
        public int type { get; set; }
        public int obj_id { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public bool del { get; set; }


        public PhoneBookType Type
        {
            get
            {
                // Codes 0 to 3 map to the four types, and any other code reads as Default.
                // GetIntType gives the inverse mapping.
                switch (type)
                {
                    case 0:
                        return PhoneBookType.Default;
                    case 1:
                        return PhoneBookType.Vendor;
                    case 2:
                        return PhoneBookType.Insurance;
                    case 3:
                        return PhoneBookType.User;
                    default:
                        return PhoneBookType.Default;
                }
            }
        }

        public static int GetIntType(PhoneBookType pht)
        {
            switch (pht)
            {
                case PhoneBookType.Default:
                    return 0;
                case PhoneBookType.Vendor:
                    return 1;
                case PhoneBookType.Insurance:
                    return 2;
                case PhoneBookType.User:
                    return 3;
                default:
                    return 0;
            }
        }

        public override void ParseData()
        {
            if (data != null)
            {
                var d = new Dictionary<string, string>();
                // For example, "a=1;b=2;" yields {a: 1, b: 2}. Pieces without = are skipped,
                // including the empty piece after the last semicolon, and any text after a second
                // = is dropped. A repeated key makes Dictionary.Add throw.
                foreach (var item in data.Split(';'))
                {
                    var ds = item.Split('=');
                    if (ds.Length > 1)
                        d.Add(ds[0], ds[1]);
                }
                Data = d;
            }
        }

        public override void SetValue(string k, string v)
        {
            // Semicolons and equals signs are stripped from the value so the rebuilt string splits
            // back into the same pairs. For example, with {a: 1}, SetValue("b", "x;y") leaves data
            // as "a=1;b=xy;".
            v = v.Replace(";", "").Replace("=","");
            if (Data.ContainsKey(k))
            {
                Data[k] = v;
            }
            else
            {
                Data.Add(k, v);
            }

            var d = "";
            foreach (var item in Data)
            {
                d += item.Key + "=" + item.Value + ";";
            }
            data = d;
        }
    }
}
