/*
 * A clickable row that shows a company name and keeps its id. Pressing the border, or calling
 * ForceClick, passes the row and that id to the handler stored in cSet. Both do nothing when no
 * handler is assigned.
 */
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Auth
{
    /// <summary>
    /// Логика взаимодействия для CompanyItem.xaml
    /// </summary>
    public partial class CompanyItem : UserControl
    {
        public delegate void SetCompany(object sender, object data);
        public int cid;
        public SetCompany cSet;

        public CompanyItem(int cid, string name)
        {
            InitializeComponent();
            CName.Content = name;
            this.cid = cid;
        }

        private void CBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            cSet?.Invoke(this, cid);
        }

        public void ForceClick()
        {
            cSet?.Invoke(this, cid);
        }
        
    }
}
