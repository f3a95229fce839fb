/*
 * Holds a fixed table of thirteen line descriptions, each prefixed "(RenvaRa)" and numbered 1 to
 * 13, and looks lines up by description or by number. The constructor fills the table and
 * registers the object as the shared instance, so the Instance getter returns that object from
 * then on. CheckLine maps text to a number and GetLine maps a number back to its entry.
 */
using System;
using System.Collections.Generic;

namespace IxroVio.Data
{
    public class QBLinesData
    {
        public string LDesc { get; set;  }
        public int index { get; set; }
    }

    public class QBDataSngl
    {
        private static QBDataSngl _instance;
        private List<QBLinesData> Lines = new List<QBLinesData>();
        

        /// <summary>
        /// The getter never assigns _instance itself; the first call builds a new object whose
        /// constructor stores itself in _instance, and later calls return that object.
        /// </summary>
        public static QBDataSngl Instance
        {
            get
            {
                if (_instance == null)
                {

                    return new QBDataSngl();



                }
                else
                {
                    return _instance;
                }
            }
        }




        
        /// <summary>
        /// The constructor is public, so each direct construction rebuilds the table and replaces
        /// the shared instance with the newest object.
        /// </summary>
        public QBDataSngl()
        {

            Lines.Add(new QBLinesData() { index = 1, LDesc = "(RenvaRa) Labor Body" });
            Lines.Add(new QBLinesData() { index = 2, LDesc = "(RenvaRa) Labor Paint"});
            Lines.Add(new QBLinesData() { index = 3, LDesc = "(RenvaRa) Labor Mechanic" });
            Lines.Add(new QBLinesData() { index = 4, LDesc = "(RenvaRa) Labor Frame" });
            Lines.Add(new QBLinesData() { index = 5, LDesc = "(RenvaRa) Labor Glass" });
            Lines.Add(new QBLinesData() { index = 6, LDesc = "(RenvaRa) Parts" });
            Lines.Add(new QBLinesData() { index = 7, LDesc = "(RenvaRa) Towing" });
            Lines.Add(new QBLinesData() { index = 8, LDesc = "(RenvaRa) Paint/Materials" });
            Lines.Add(new QBLinesData() { index = 9, LDesc = "(RenvaRa) Additional costs" });
            Lines.Add(new QBLinesData() { index = 10, LDesc = "(RenvaRa) Sublet" });
            Lines.Add(new QBLinesData() { index = 11, LDesc = "(RenvaRa) Non Tax part"});
            Lines.Add(new QBLinesData() { index = 12, LDesc = "(RenvaRa) Upsales" });
            Lines.Add(new QBLinesData() { index = 13, LDesc = "(RenvaRa) Fee" });
            _instance = this;


        }

        /// <summary>
        /// Compares with both sides trimmed and returns the first matching index, e.g. "  (RenvaRa)
        /// Parts " gives 6; unmatched text gives 999, and a null argument throws on Trim.
        /// </summary>
        public int CheckLine(string s)
        {
            foreach (QBLinesData m in Lines)
            {
                if(m.LDesc.Trim() == s.Trim())
                {
                    return m.index;
                }
            }
            return 999;
        }

        /// <summary>
        /// Returns the stored entry itself when found; any other number gets a new entry with index
        /// 0 and "Unknown".
        /// </summary>
        public QBLinesData GetLine(int i )
        {
            QBLinesData result = new QBLinesData() { index = 0, LDesc = "Unknown" };
            foreach (QBLinesData m in Lines)
            {
                if (m.index == i)
                {
                    return m;
                } 
            }
            return result;
        }
    }
}
