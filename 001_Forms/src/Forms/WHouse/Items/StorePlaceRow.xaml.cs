/*
 * Shows one storage place as a row (description, id and parent name) and opens the place editor in
 * a dialog when its edit button is pressed.
 */
using IxroVio.Data;
using System.Windows.Controls;
using System.Windows.Input;


namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for StorePlaceRow.xaml
    /// </summary>
    public partial class StorePlaceRow : UserControl
    {
        public EstStorePlace item = new EstStorePlace();
        public StorePlaceRow(EstStorePlace _item)
        {
            // A null place is replaced by an empty one, so the labels below never read from null.
            item = _item == null ? new EstStorePlace() : _item;
            InitializeComponent();
            this.DEsc.Content = item.description;
            this.Id.Content = item.id;
            this.Parrent.Content = DefaultData.GetStorePlaceName( item.parrent);
        }

        private void EditBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AddEditStorePlace frm = new AddEditStorePlace(item);
            frm.ShowDialog();
        }
    }
}
