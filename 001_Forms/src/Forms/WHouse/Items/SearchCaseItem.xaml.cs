/*
 * Shows one search result as a clickable card with the vehicle's short year/make/model, VIN, claim
 * number and, if cached, a thumbnail. Clicking the card raises SetCaseItem on WFSrchEvens with the
 * item's envelope_id. Only the constructor taking a WFShortItem sets `env`, which both the click
 * handler and SetImage read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Helpers;



namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Interaction logic for SearchCaseItem.xaml
    /// </summary>
    public partial class SearchCaseItem : ContentControl
    {
        private WFShortItem env;
        private long env_id = 0;
        public SearchCaseItem()
        {
            InitializeComponent();
        }

        public SearchCaseItem(WFShortItem _env)
        {
            InitializeComponent();
            env = _env;
            lblCar.Text = env.GetYMMShort();
            lblVin.Text = env.vehicle_vin;
            lblClaim.Text = env.claim_number;
            SetImage();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WFSrchEvens.Event(this, SearchEvents.SetCaseItem, env.envelope_id);
        }

        public void SetImage()
        {
            // Image names shorter than 10 characters are treated as absent and no thumbnail is
            // looked up.
            if (env.image.Length < 10) return;

            try
            {
                System.Drawing.Image image= null;


                // Derives the thumbnail's cache key by replacing ".jpg" with "_m", so "car.jpg" is
                // looked up as "car_m".
                string fname = ImageCacheHelper.GetNameImage(env.image.Replace(".jpg", "_m"));
                // The picture is only shown on a cache hit; otherwise CarImg keeps whatever
                // visibility the markup gives it.
                if (ImageCacheHelper.GetImageFromCache(fname, out image, false))
                {
                    CarImg.Source = ImageCacheHelper.GetImageStream(image);
                    CarImg.Visibility = Visibility.Visible;
                }

            }
            catch(Exception e)
            {
                
            }
        }
    }
}
