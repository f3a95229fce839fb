using System.Collections.Generic;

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
    }
}
