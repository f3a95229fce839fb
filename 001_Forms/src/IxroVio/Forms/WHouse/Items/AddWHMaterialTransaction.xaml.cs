/*
 * Records one stock movement for a material item. The constructor receives a signed quantity and
 * shows its absolute value, selecting type index 1 when it is positive and 0 otherwise. OK
 * requires a non-zero quantity and a comment, then saves through
 * DataReader.SaveMaterialTransaction.
 */
using System;

using IxroVio.Data;
using IxroVio.Forms.Controls;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for AddWHMaterialTransaction.xaml
    /// </summary>
    public partial class AddWHMaterialTransaction : Window
    {
        private WHMaterialTransaction transc = new WHMaterialTransaction();
        private WHMaterialItem item = new WHMaterialItem();
        public AddWHMaterialTransaction(WHMaterialItem _item, double qty)
        {
            InitializeComponent();
            item = _item;
            transc.material_id = item.id;
            Desc.Text = item.description;
            RefNum.Text = item.ref_num;
            // For example, a qty of -2.5 shows "2.500" with type index 0.
            Qty.Text = Math.Abs(qty).ToString("F3");
            TType.SelectedIndex = (qty > 0 ? 1 : 0); 
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void BtOk_Click(object sender, RoutedEventArgs e)
        {
            // A quantity that does not parse becomes 0 and is rejected by the check below.
            transc.qty = double.TryParse(Qty.Text, out double res) ? res : 0;
            transc.comment = Comment.Text;
            // The selected index is stored as the type, so index 1 marks the positive direction
            // chosen in the constructor.
            transc.type = TType.SelectedIndex;

            if (transc.qty == 0)
			{
                WMessageBox.Show("Quantity is 0");
                return;
            }

            if (string.IsNullOrEmpty(transc.comment))
            {
                WMessageBox.Show("Reason/Comment is empty");
                return;
            }

            this.Hide();

            DataReader.SaveMaterialTransaction(transc);

            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
