/*
 * A WPF card for one warehouse item. When built with an item, it fills labels with the VIN, the
 * claim, the RO number, and the short year/make/model plus the upper-cased status name. It loads
 * the item's parts and details from DefaultData, adds one row per part, shows counters for type-1
 * and unscheduled parts, and loads a cached thumbnail. Search matches the card against text, the
 * arrow polygon shows or hides the parts list, and the add-part buttons open an AddEmptyPart
 * window.
 */
using IxroVio.Data;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Helpers;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for WHCaseItem.xaml
    /// </summary>
    public partial class WHCaseItem : UserControl
    {
        private WFItem env;
        public WHCaseItem()
        {
            InitializeComponent();
        }

        public WHCaseItem(WFItem _env)
        {
            InitializeComponent();
            env = _env;
            Generate();
        }

        public void Generate() 
        {
            // The parameterless constructor leaves env null, so Generate does nothing in that
            // case.
            if (env == null)
                return;
            
            lblVin.Text  = env.Vin;
            lblClaim.Text = env.claim;
            lblRO.Text = env.env_no;
            string statusName;
            StatusConfig.Instance.GetNameStatus(env.Status, out statusName);
            lblCar.Text = env.GetYMMShort()+" | " + statusName.ToUpper();

            // parts_list is replaced here with the shared list filtered by envelope id, and Search
            // and FoundParts read it, so both depend on Generate having run.
            env.parts_list = DefaultData.Instance.parts_list.Where(i => i.envelope_id == env.Envelope_id).ToList();
            env.det_list = DefaultData.Instance.GetDetails(env.Envelope_id);


            foreach (var p in env.parts_list)
            {
                NewCasePartRow row = new NewCasePartRow(p);
                PList.Children.Add(row);
            }

            // For example, three parts of which two have type 1 make WaitPad visible with a count
            // of 2; with none it collapses.
            int countAddPart = env.parts_list.Where(i => i.type == 1).Count();
            WaitPad.Visibility = countAddPart > 0 ? Visibility.Visible : Visibility.Collapsed;
            WaitCount.Content = countAddPart;

            int countUnScPart = env.GetUscheduledPart();
            UnscPad.Visibility = countUnScPart > 0 ? Visibility.Visible : Visibility.Collapsed;
            UnscCount.Content = countUnScPart;

            SetImage();
        }


        public bool Search(object data)
        {
            bool retr = false;
            // Trimming and upper-casing make the match case-insensitive, and empty or
            // whitespace-only text matches every card.
            string search = data.ToString().Trim().ToUpper();
            if (search.Length == 0)
                return true;

            if (env.Vin.ToUpper().Contains(search) ||
                env.claim.ToUpper().Contains(search) ||
                env.GetYMM().ToUpper().Contains(search) ||
                FoundParts(search))
                retr = true;
            return retr;
        }

        private bool FoundParts(string s) 
        {
            var p = env.parts_list.FirstOrDefault(i => i.line_description.ToUpper().Contains(s) ||
                                                      i.oem_number.ToUpper().Contains(s));
            return p != null;
        }


        public void SetImage() 
        {
            // URLs shorter than 10 characters are skipped. The cache name comes from the URL with
            // ".jpg" replaced by "_m", so "a/car.jpg" becomes "a/car_m". A cache miss or any
            // exception leaves CarImg as it was.
            if (env.imageUrl.Length < 10)
                return;

            try
            {
                System.Drawing.Image img;
                bool f = ImageCacheHelper.GetImageFromCache(ImageCacheHelper.GetNameImage(env.imageUrl.Replace(".jpg", "_m")), out img, false);
                if (f)
                {
                    CarImg.Source = ImageCacheHelper.GetImageStream(img);
                    CarImg.Visibility = Visibility.Visible;
                }
            }
            catch (Exception)
            {

            }
        }

        private void ADDPRTBTN_Click(object sender, RoutedEventArgs e)
        {
            // The window is shown without waiting, so nothing is added to PList here, unlike
            // AddpartBtn.
            var win = new AddEmptyPart(env.Envelope_id);
            win.Show();
        }

        private void ADDLNBTN_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Polygon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Expanding draws the arrow with its apex at the top; collapsing draws it with the
            // apex at the bottom.
            if (ListPad.Visibility==Visibility.Collapsed)
            {
                ListPad.Visibility = Visibility.Visible;
                ArrowBtn.Points = new PointCollection { new Point(0, 30), new Point(40, 30), new Point(20, 0) };
            }
            else
            {
                ListPad.Visibility = Visibility.Collapsed;
                ArrowBtn.Points = new PointCollection { new Point(0, 0), new Point(40, 0), new Point(20, 30) };
            }
        }

        private void AddpartBtn(object sender, RoutedEventArgs e)
        {
            var win = new AddEmptyPart(env.Envelope_id);
            // PShowDialog waits for the window to close, and a null result adds no row.
            var p = win.PShowDialog();
            if (p != null)
            {
                NewCasePartRow row = new NewCasePartRow(p);
                PList.Children.Add(row);
            }
        }


    }
}
