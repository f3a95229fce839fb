/*
 * Builds a compact feed card in two forms: a plain message card with only a delete button, or an
 * event card whose header text and icon depend on the history entry's type. Icons come from
 * resource bitmaps turned into WPF images through a GDI handle that is freed right after. Actions
 * find the enclosing FeedFlow and call its ItemClick, with 1 for a move or button press and 2 for
 * a delete. The button and delete paths also raise the StopSound event.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using IxroVio.Properties;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace IxroVio.Forms.FeedForm
{
    /// <summary>
    /// Interaction logic for FeedNewItem.xaml
    /// </summary>
    public partial class FeedNewItem : UserControl
    {
        public WFItem env;
        public bool knwn = false;
        public StatUSHistory hstat;
        /// <summary>
        /// Frees the GDI bitmap made by GetHbitmap; once CreateBitmapSourceFromHBitmap has built
        /// the image source, the handle is no longer needed and would stay allocated otherwise.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// Shows the coreChrg element from outside, apart from the from_status_id rule applied for
        /// types 16 and 17.
        /// </summary>
        public void SetCoreChrg() {
            coreChrg.Visibility = Visibility.Visible;
        }

        public FeedNewItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Message-only card: the action and move buttons are collapsed so they take no space,
        /// delete is shown, and msg fills the YMM label with Vin left blank.
        /// </summary>
        public FeedNewItem(string msg, string hdr="")
        {
            InitializeComponent();
            AcnBtn.Visibility = Visibility.Collapsed;
            MoveBtn.Visibility = Visibility.Collapsed;
            DelButton.Visibility = Visibility.Visible;
            YMM.Content = msg;
            Vin.Content = "";
            eHeader.Content = hdr;
        }

        public FeedNewItem(StatUSHistory stat, bool knwn = false)
        {
            
            InitializeComponent();
            hstat = stat;
            this.knwn = knwn;
            // env is filled by GetItem, and only a positive Envelope_id continues; otherwise the
            // card keeps its XAML defaults.
            DefaultData.Instance.GetItem(stat.envelope_id, out env, false, false);
            if (env.Envelope_id > 0)
            {
                var eoc = env.GetYMM();
                // Long titles are cut: a 30-character YMM string keeps its first 24 characters,
                // while one of 25 or fewer is shown whole.
                if (eoc.Length > 25) eoc = eoc.Substring(0, 24);
                YMM.Content = eoc;
                Vin.Content = env.Vin;
                // Each case stores the handle it creates here through an assignment inside the
                // call, so the single DeleteObject after the switch frees whichever bitmap was
                // made.
                IntPtr hBmp = IntPtr.Zero;
                // Types 2 and 3 share the assignment header and icon; unknown types fall to NEW
                // EVENT with the task icon.
                switch (stat.type)
                 {
                     case 1:
                         eHeader.Content = ListStat.GetTitle(stat.to_status_id).ToUpper();
                         eImg.Source = Imaging.CreateBitmapSourceFromHBitmap(
                 (hBmp = Properties.Resources.event_status.GetHbitmap()),
                 IntPtr.Zero,
                 Int32Rect.Empty,
                                 BitmapSizeOptions.FromEmptyOptions());
                         break;
                     case 2:
                         eHeader.Content = "NEW ASSIGNMENT";
                    eImg.Source = Imaging.CreateBitmapSourceFromHBitmap(
             (hBmp = Properties.Resources.event_assignment.GetHbitmap()),
             IntPtr.Zero,
             Int32Rect.Empty,
                             BitmapSizeOptions.FromEmptyOptions());
                    break;
                     case 3:
                         eHeader.Content = "NEW ASSIGNMENT";
                    eImg.Source = Imaging.CreateBitmapSourceFromHBitmap(
             (hBmp = Properties.Resources.event_assignment.GetHbitmap()),
             IntPtr.Zero,
             Int32Rect.Empty,
                             BitmapSizeOptions.FromEmptyOptions());                    
                    break;
                     case 5:
                         eHeader.Content = "NEW TASK";
                    eImg.Source = Imaging.CreateBitmapSourceFromHBitmap(
             (hBmp = Properties.Resources.event_task.GetHbitmap()),
             IntPtr.Zero,
             Int32Rect.Empty,
                             BitmapSizeOptions.FromEmptyOptions());
                    break;
                case 16:
                        eHeader.Content = "PART(S) RECEIVED";
                        eImg.Source = Imaging.CreateBitmapSourceFromHBitmap((hBmp = Properties.Resources.event_part.GetHbitmap()),
             IntPtr.Zero,
             Int32Rect.Empty,
                             BitmapSizeOptions.FromEmptyOptions());
                     // coreChrg is visible only when from_status_id is positive; 0 or a negative
                     // id hides it.
                     coreChrg.Visibility = stat.from_status_id > 0 ? Visibility.Visible : Visibility.Hidden;
                    break;
                case 17:
                    eHeader.Content = "CUT IN PART(S)";
                    eImg.Source = Imaging.CreateBitmapSourceFromHBitmap((hBmp = Properties.Resources.wf_ic_notif_cutin.GetHbitmap()),
             IntPtr.Zero,
             Int32Rect.Empty,
                             BitmapSizeOptions.FromEmptyOptions());
                     coreChrg.Visibility = stat.from_status_id > 0 ? Visibility.Visible : Visibility.Hidden;
                    break;
                default:
                         eHeader.Content = "NEW EVENT";
                    eImg.Source = Imaging.CreateBitmapSourceFromHBitmap(
             (hBmp = Properties.Resources.event_task.GetHbitmap()),
             IntPtr.Zero,
             Int32Rect.Empty,
                             BitmapSizeOptions.FromEmptyOptions());
                    break;
                }
                if (hBmp != IntPtr.Zero) DeleteObject(hBmp);
                // The comment shows only when longer than three characters: "ok!" gives an empty
                // box, while "done" is shown.
                Comment.Text = hstat.comment.Length > 3 ? Comment.Text = hstat.comment : "";
                SetKnw();
                // Each status allowed for the session's roles becomes a menu entry whose Tag holds
                // its id for MoveToClick.
                foreach (CStatus cs in DefaultData.Instance.StatList.GetByRoles(SessionInfo.Instance.roles, 2))
                {                    
                    MenuItem mi = new MenuItem();
                    mi.Background = ("#333333".ToBrush());
                    mi.Header = " " + cs.Name + " ";
                    mi.Style = (Style)(this.FindResource("EstMenuItemStyle"));
                    mi.Click += MoveToClick;
                    mi.FontSize = 16;
                    mi.Padding = new Thickness(5); 
                    mi.Foreground = ("#FFFFFF".ToBrush());
                    mi.BorderThickness = new System.Windows.Thickness(0);
                    mi.Tag = cs.id;
                    this.listColumns.Items.Add(mi);
                }
            }
        }

        private void MoveToClick(object sender, RoutedEventArgs e)
        {
            var otag = ((MenuItem)sender).Tag;
            // Choosing the current status is ignored; otherwise the checklist window gets the old
            // and new status before SetStatus runs, and the FeedFlow, if found, receives ItemClick
            // with 1.
            if ((int)otag != env.Status)
            {
                Controls.CheckLists.CCHeckListWindow.OpenForMove(env.Envelope_id, env.Status, (int)otag);
                DefaultData.Instance.SetStatus((int)otag, env.Envelope_id);
                var par = ControlHelper.GetParrentObj(this, "FeedFlow");
                if (par != null)
                {
                    ((FeedFlow)(par)).ItemClick(this, 1);
                }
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

        public void Button_Click(object sender, RoutedEventArgs e)
        {
            var par = ControlHelper.GetParrentObj(this, "FeedFlow");
            if (par != null)
            {
                ((FeedFlow)(par)).ItemClick(this, 1);
            }
            // StopSound is raised whether or not a FeedFlow ancestor was found.
            WFEventManager.Event(this, Events.StopSound);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            ((ContextMenu)this.ContextMenu).IsOpen = true;
        }

        /// <summary>
        /// Runs animateDouble on the header and the icon separately rather than on the whole card.
        /// </summary>
        public void SetShow()
        {
            ((Storyboard)(FindResource("animateDouble"))).Begin(eHeader);
            ((Storyboard)(FindResource("animateDouble"))).Begin(eImg);
        }

        private void DelButton_Click(object sender, RoutedEventArgs e)
        {
            // The ancestor is looked up while the card is still attached; then the card is removed
            // and the FeedFlow is told with type 2. Without an ancestor the card is only removed.
            var par = ControlHelper.GetParrentObj(this, "FeedFlow");
            if (par != null)
            {
                ControlHelper.RemoveFromParent(this);
                ((FeedFlow)(par)).ItemClick(this, 2);
            }
            else ControlHelper.RemoveFromParent(this);
            WFEventManager.Event(this, Events.StopSound);
        }
    }
}
