using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxroVio.Helpers
{
    public static partial class ControlHelper
    {
        /// <summary>
        /// Whether no window named name is open (FilterList opens the not-paid list once only)
        /// </summary>
        public static bool IsNotOpenWIndow(string name)
        {
            if (Application.Current == null)
                return true;
            var open = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.Name == name);
            if (open != null)
                open.Activate();
            return open == null;
        }

        /// <summary>
        /// Marks the clicked row of a list (its grid) selected and the other rows of that list not
        /// (NotPaidCaseRow in the not-paid list)
        /// </summary>
        public static void GridSelected(object sender)
        {
            if (!(sender is Grid grid))
                return;
            if (grid.Parent is FrameworkElement row && row.Parent is Panel list)
            {
                foreach (var other in list.Children.OfType<ContentControl>())
                {
                    if (other.Content is Grid g)
                        g.Background = Brushes.Transparent;
                }
            }
            grid.Background = ToBrush("#E3EEFB");
        }
    }
}
