using System.Windows.Controls;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// The owner of a case: a person picture and the name
    /// </summary>
    public partial class OwnerElement : UserControl
    {
        public OwnerElement(string name)
        {
            InitializeComponent();
            Name.Content = name;
        }
    }
}
