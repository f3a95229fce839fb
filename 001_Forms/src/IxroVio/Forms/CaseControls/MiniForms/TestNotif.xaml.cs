/*
 * WPF user control whose code-behind only loads its XAML layout when constructed.
 */
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.MiniForms 
{
    public partial class TestNotif : UserControl 
    {
        public TestNotif()
        {
            this.InitializeComponent();
        }
    }
}
