using IxroVio.Data;
using IxroVio.Forms.WHouse.Items;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.WHouse
{
    /// <summary>
    /// The warehouse's parts by state (WHFlow's parts tab): a PartColumn for each of PartColumns' states, holding
    /// the cached parts in that state; a part dragged to another column takes its state
    /// </summary>
    public partial class WPartFlow : UserControl
    {
        public WPartFlow()
        {
            InitializeComponent();
            Generate();
        }

        public void Generate()
        {
            Cols.Children.Clear();
            foreach (PartcolumnItem c in PartColumns.INS.List.OrderBy(i => i.index))
            {
                var col = new PartColumn(c);
                foreach (WHPart p in DefaultData.Instance.parts_list.Where(i => i.GetStatus() == c.status_id))
                {
                    col.WFdata.Children.Add(new PartColItem(p));
                }
                col.SortColumn();
                Cols.Children.Add(col);
            }
        }

        public void Search(object data, bool srch)
        {
            foreach (PartColumn col in Cols.Children.OfType<PartColumn>())
            {
                foreach (PartColItem it in col.WFdata.Children.OfType<PartColItem>())
                {
                    it.Visibility = !srch || it.Search(data) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
    }
}
