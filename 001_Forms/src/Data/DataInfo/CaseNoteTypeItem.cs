/*
 * Holds one case note type: name, numeric id and grp, plus the strings tpl and ntype.
 */
using System.Timers;
using System.Windows;

namespace IxroVio.Data.DataInfo
{
    public class CaseNoteTypeItem
    {
        public string name { get; set; }
        public int id { get; set; }
        public int grp { get; set; }
        public string tpl { get; set; }
        public string ntype { get; set; }
    }
}
