using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Size = System.Windows.Size;

namespace IxroVio.Forms.FileManager
{
    /// <summary>
    /// Interaction logic for NavItem.xaml
    /// </summary>
    public partial class NavItem : UserControl
    {
        private FolderItem item;
        public ItemClick ItClick;
        public ItemClick ItContextClick;
        public NavItem(FolderItem _item)
        {
            InitializeComponent();
            item = _item;
            name.Content = item.Name;
            if(item.type == FolderItemType.File)
            {
                brdr.Background = "#FF767778".ToBrush();
            }
        }
        public delegate void ItemClick(object sender,object data);
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(e.LeftButton == MouseButtonState.Pressed) ItClick?.Invoke(this, item);
            if(e.LeftButton == MouseButtonState.Pressed) ItContextClick?.Invoke(this, item);
        }
    }
}
