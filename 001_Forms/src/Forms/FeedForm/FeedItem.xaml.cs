/*
 * Builds one feed card for a status-history entry. The constructor loads the entry's work item
 * through DefaultData and fills the vehicle, date, owner and flag visuals. It then picks a header
 * from the entry's type and fills a menu with the statuses the session's roles may use. Choosing a
 * menu item or pressing the card's button reports back to the host through the bClick callback
 * with type 1. A known entry has its buttons hidden and the animate07 storyboard started.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

using IxroVio.Forms.Controls;
using IxroVio.Data;
using IxroVio.Helpers;
using System.Timers;

namespace IxroVio.Forms.FeedForm
{
    /// <summary>
    /// Interaction logic for FeedItem.xaml
    /// </summary>
    public partial class FeedItem : UserControl
    {
        /// <summary>
        /// Callback signature used to tell the host which card was acted on; every call in this
        /// class passes type 1.
        /// </summary>
        public delegate void ButtonClick(object sender, int type);
        public WFItem env;
        /// <summary>
        /// When true, SetKnw hides the buttons and plays animate07; the constructor applies it
        /// once, and SetKnw can be called again after changing it.
        /// </summary>
        public bool knwn = false;
        public StatUSHistory hstat;
        public ButtonClick bClick;
        public FeedItem()
        {
            InitializeComponent();
        }

        public FeedItem(StatUSHistory stat, bool knwn=false)
        {
            InitializeComponent();
            hstat = stat;
            this.knwn = knwn;
            // GetItem fills env; the rest of the constructor runs only when the returned item has
            // a positive Envelope_id, otherwise the card keeps its XAML defaults.
            DefaultData.Instance.GetItem(stat.envelope_id, out env, false,false);
            if (env.Envelope_id > 0)
            {
                YMM.Content = env.GetYMM();
                Vin.Content = env.Vin;
                lDate.Content = stat.start_datetime;
                cst_ph.Visibility = (env.isCustomerFiles) ? Visibility.Visible : Visibility.Hidden;
                cst_wa.Visibility = (env.isCustomerWA) ? Visibility.Visible : Visibility.Hidden;
                snap_s.Visibility = (env.isScanFiles) ? Visibility.Visible : Visibility.Hidden;

                OwnerElement own = new OwnerElement(env.OwnerName);
                own.Name.FontSize = 30;
                own.img.Height = 30;
                own.img.MaxWidth = 26;
                this.OwnerPlace.Children.Add(own);
                foreach (Persons p in env.BtEstList)
                {
                    SetPersonTabs(p);
                }
                SetKnw();
                // Type 1 shows the from and to status titles, and types 2 and 3 share the
                // assignment header. Type 5 swaps the estimate and owner panels for the task panel
                // and shows the entry's comment. Any other type gets no header.
                if (stat.type == 1)
                {
                    var hdr = new StatHeader(ListStat.GetTitle(stat.from_status_id), ListStat.GetTitle(stat.to_status_id));
                    StatHeader.Children.Add(hdr);
                }
                if (stat.type == 2 || stat.type == 3)
                {
                    var hdr = new StatHeader("You have been assigned");
                    StatHeader.Children.Add(hdr);
                }
                if (stat.type == 5)
                {
                    var hdr = new StatHeader("You have new task");
                    StatHeader.Children.Add(hdr);
                    btEstSet.Visibility = Visibility.Hidden;
                    owner.Visibility = Visibility.Hidden;
                    TaskSet.Visibility = Visibility.Visible;
                    Comment.Text = hstat.comment;
                }
                foreach (CStatus cs in DefaultData.Instance.StatList.GetByRoles(SessionInfo.Instance.roles, 2))
                {
                    
                    MenuItem mi = new MenuItem();
                    mi.Background = ("#333333".ToBrush());
                    mi.Header = " "+cs.Name+" ";
                    mi.Style = (Style)(this.FindResource("EstMenuItemStyle"));
                    mi.Click += MoveToClick;
                    mi.FontSize = 16;
                    mi.Padding = new Thickness(5);
                    mi.Foreground = ("#FFFFFF".ToBrush());
                    mi.BorderThickness = new System.Windows.Thickness(0);
                    // The status id rides in Tag as a boxed int and is unboxed in MoveToClick.
                    mi.Tag = cs.id;
                     this.listColumns.Items.Add(mi);
                }
            }
        }

        private void MoveToClick(object sender, RoutedEventArgs e)
        {
            var otag = ((MenuItem)sender).Tag;
            // Picking the status the item already has does nothing; otherwise OpenForMove gets the
            // old and new status before SetStatus applies the new one and the host is notified.
            if ((int)otag != env.Status)
            {
                Controls.CheckLists.CCHeckListWindow.OpenForMove(env.Envelope_id, env.Status, (int)otag);
                DefaultData.Instance.SetStatus((int)otag, env.Envelope_id);
                if (bClick != null) bClick.Invoke(this, 1);
            }
        }

        public void SetKnw()
        {            
            if (knwn)
            {
                btns.Visibility = Visibility.Hidden;
                ((Storyboard)(FindResource("animate07"))).Begin(this);
            }
        }

        private void SetPersonTabs(Persons p)
        {
        }

        public void Button_Click(object sender, RoutedEventArgs e)
        {
            if (bClick != null) bClick.Invoke(this, 1);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            ((ContextMenu)this.ContextMenu).IsOpen = true;
        }

        public void SetShow()
        {
            ((Storyboard)(FindResource("animateDouble"))).Begin(this);
        }
    }
}
