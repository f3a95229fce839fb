namespace IxroVio.Helpers
{
    public static partial class HistoryHelper
    {
        /// <summary>
        /// The name of an object history record's type (ObjHistoryItem.type: the kind of object that changed,
        /// as ObjHistoryWindow is opened for it: 3 a part invoice (AddPartInvoice), 9 a case note (NoteRow))
        /// </summary>
        public static string GetActObjHistory(int type)
        {
            switch (type)
            {
                case 3: return "Invoice";
                case 9: return "Note";
                default: return "Change " + type;
            }
        }
    }
}
