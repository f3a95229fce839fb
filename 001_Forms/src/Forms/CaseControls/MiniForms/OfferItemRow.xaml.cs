/*
 * WPF user control code-behind whose constructor only loads the control's XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.MiniForms {
    public partial class OfferItemRow : UserControl {
        public OfferItemRow() {
            InitializeComponent();
        }
    }
}
