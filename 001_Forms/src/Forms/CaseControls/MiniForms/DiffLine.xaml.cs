/*
 * Displays one CaseFreezeDifferenceItem by making the passed item the data context, so the XAML
 * bindings read its properties directly.
 */
using IxroVio.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for DiffLine.xaml
    /// </summary>
    public partial class DiffLine : UserControl
    {
        CaseFreezeDifferenceItem Item = new CaseFreezeDifferenceItem();
        public DiffLine( CaseFreezeDifferenceItem _item)
        {
            InitializeComponent();
            Item = _item;
            DataContext = Item;
        }
    }
}
