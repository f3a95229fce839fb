using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// An empty row that keeps the case window's striped lists even (the caller sets its height and hides it)
    /// </summary>
    public partial class ComboItem : UserControl
    {
        public ComboItem()
        {
            InitializeComponent();
        }
    }
}
