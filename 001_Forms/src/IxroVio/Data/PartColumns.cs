/*
 * Provides a lazily created shared instance that holds the fixed list of part status columns. Each
 * column pairs a status id with a display name, an index and an optional param. Entries are listed
 * in ascending index order, which differs from status_id order.
 */
using System.Collections.Generic;

namespace IxroVio.Data
{
    public class PartColumns
    {
        public static PartColumns _ins;
        public static PartColumns INS
        {
            get
            {
                if (_ins == null) _ins = new PartColumns();
                return _ins;
            }
        }

        public List<PartcolumnItem> List = new List<PartcolumnItem>();
        public PartColumns()
        {
            // Only the last three entries set param (1 to 3). The others keep the 0 given by the
            // PartcolumnItem constructor.
            List.Add(new PartcolumnItem() { status_id = 1, index = 20, Name = "SCHEDULED" });
            List.Add(new PartcolumnItem() { status_id = 0, index = 30, Name = "RECEIVED" });
            List.Add(new PartcolumnItem() { status_id = 2, index = 40, Name = "RECEIVED(BINDED)" });
            List.Add(new PartcolumnItem() { status_id = 3, index = 50, Name = "INSTALLED", param = 1 });
            List.Add(new PartcolumnItem() { status_id = 4, index = 60, Name = "FOR RETURN", param = 2 });
            List.Add(new PartcolumnItem() { status_id = 5, index = 70, Name = "RETURNED", param = 3 });
        }


    }

    public class PartcolumnItem
    {
        public int status_id { get; set; }
        public int index { get; set; }
        public string Name { get; set; }
        public int param { get; set; }

        public PartcolumnItem() { param = 0; }
    }
}
