using IxroVio.Data;
using System.Windows.Controls;

namespace IxroVio.Forms.Schedule.GridView
{
    /// <summary>
    /// The grid view's row header: the case of the row (its vehicle in TITLE)
    /// </summary>
    public partial class LeftItem : UserControl
    {
        public WFItem item;

        public LeftItem()
        {
            InitializeComponent();
        }
    }
}
