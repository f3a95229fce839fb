/*
 * Code-behind for a WPF user control that only loads its markup-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.DateGridView
{
    /// <summary>
    /// Логика взаимодействия для GridCalendarView.xaml
    /// </summary>
    public partial class GridCalendarView : UserControl
    {
        public GridCalendarView()
        {
            // Builds the child elements declared in the XAML; skipping this leaves the control
            // empty.
            InitializeComponent();
        }
    }
}
