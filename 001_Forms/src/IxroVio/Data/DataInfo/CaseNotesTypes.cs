using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data.DataInfo
{
    /// <summary>
    /// The note types that ReadCaseNotesTypes loads
    /// </summary>
    public static class CaseNotesTypes
    {
        public static List<CaseNoteTypeItem> List = new List<CaseNoteTypeItem>();

        public static void SetList(List<CaseNoteTypeItem> list)
        {
            List = list;
            Loads.INS.LoadNTypes = true;
        }

        /// <summary>
        /// The name of a note type (a note's type is the id of one), else the type's number
        /// </summary>
        public static string GetName(int type)
        {
            var t = List.FirstOrDefault(i => i.id == type);
            return t != null && !string.IsNullOrEmpty(t.name) ? t.name : type.ToString();
        }
    }
}
