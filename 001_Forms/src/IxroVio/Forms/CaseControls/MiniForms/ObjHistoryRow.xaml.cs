using IxroVio.Data;
using IxroVio.Helpers;
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// One change of an object (ObjHistoryWindow): what changed, who changed it and when; the saved request as tooltip
    /// </summary>
    public partial class ObjHistoryRow : UserControl
    {
        public ObjHistoryItem item;

        public ObjHistoryRow(ObjHistoryItem h)
        {
            InitializeComponent();
            item = h;
            TypeName.Content = HistoryHelper.GetActObjHistory(h.type);
            UserName.Content = DefaultData.Instance.GetNameOfUser(h.user_id);
            Date.Content = h.date.ToString();
            ToolTip = h.req;
        }
    }
}
