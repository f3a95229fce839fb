using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Adds a store place or edits one: its description and the main place it is in (none: it is a main place);
    /// saved on the server, then in the cache, and the store place lists hear StorePlaceSaved
    /// </summary>
    public partial class AddEditStorePlace : Window
    {
        private readonly EstStorePlace item;

        public AddEditStorePlace() : this(null)
        {
        }

        public AddEditStorePlace(EstStorePlace _item)
        {
            InitializeComponent();
            item = _item ?? new EstStorePlace();
            Desc.Text = item.description;
            var none = new ComboBoxItem { Content = "(main place)", Tag = 0 };
            Parrent.Items.Add(none);
            Parrent.SelectedItem = none;
            foreach (EstStorePlace p in DefaultData.Instance.StorePlaces)
            {
                if (!p.IsMain || p.id == item.id)
                    continue;
                var it = new ComboBoxItem { Content = p.description, Tag = p.id };
                Parrent.Items.Add(it);
                if (p.id == item.parrent)
                    Parrent.SelectedItem = it;
            }
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Desc.Text))
            {
                Error.Text = "Description needed";
                return;
            }
            var place = new EstStorePlace { id = item.id, description = Desc.Text.Trim(), parrent = Parrent.SelectedItem.GetIntTag(), data = item.data };
            place.ParseData();
            place.id = await DataReader.SaveStorePlace(place);
            if (place.id == 0)
            {
                Error.Text = "Not saved";
                return;
            }
            item.description = place.description;
            item.parrent = place.parrent;
            DefaultData.Instance.SaveStorePlace(item.id == place.id ? item : place);
            WFEventManager.Event(this, Events.StorePlaceSaved, place);
            DialogResult = true;
        }
    }
}
