/*
 * Shows one owner as "Name (Role)" and gives the border a different background when the owner's
 * cid is nonzero.
 */
using System.Windows;
using System.Windows.Controls;
using IxroVio.Data;
using IxroVio.Forms.Controls;

namespace IxroVio.Forms.CaseControls
{
    public partial class OwnerPlate : UserControl
    {
        public OwnerInfo ow;
        public OwnerPlate(OwnerInfo ow)
        {
            InitializeComponent();
            this.ow = ow;
            Name.Text = ow.Name + " (" + ow.Role + ")";
            if (ow.cid != 0)
            {
                Brd.Background = "#35C429".ToBrush();
            }
        }
    }
}
