/*
 * Shows one status as a row whose toggle button decides whether that status's bucket is hidden.
 * The state lives in the shared WFBucketsSettings.INS.NotShowingList. An id in that list means
 * hidden, shown as a grey NOT SHOW button, and an absent id shows a green SHOW button. The
 * constructor only paints the button from the list, while each click changes the list and
 * repaints.
 */
using IxroVio.Data;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Settings.miniItems
{
    public partial class BucketSettingRow : UserControl
    {
        StatusItem item;
        List<StatusParams> status_params = new List<StatusParams>();
        public BucketSettingRow(StatusItem _item, List<StatusParams> _status_params)
        {
            InitializeComponent();
            item = _item;
            status_params = _status_params;

            SetShowBucket(true);
            StatusName.Text = item.Name.ToUpper();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SetShowBucket();
        }

        /// <summary>
        /// With not_set true the list is left untouched and the button only mirrors it; with the
        /// default false an id already in the list is removed, turning SHOW, and an absent id is
        /// added, turning NOT SHOW.
        /// </summary>
        private void SetShowBucket(bool not_set = false)
        {
            if (not_set)
            {
                if (!WFBucketsSettings.INS.NotShowingList.Contains(item.status_id))
                {
                    ShowingBtn.Background = ("#FF05A605").ToBrushColor();
                    ShowingBtnLabel.Content = "SHOW";
                }
                else
                {
                    ShowingBtn.Background = ("#FF585958").ToBrushColor();
                    ShowingBtnLabel.Content = "NOT SHOW";
                }
                return;
            }

            if (WFBucketsSettings.INS.NotShowingList.Contains(item.status_id))
            {
                WFBucketsSettings.INS.RemoveNotShowingBucket(item.status_id);
                ShowingBtn.Background = ("#FF05A605").ToBrushColor();
                ShowingBtnLabel.Content = "SHOW";
            }
            else
            {
                WFBucketsSettings.INS.AddNotShowingBucket(item.status_id);
                ShowingBtn.Background = ("#FF585958").ToBrushColor();
                ShowingBtnLabel.Content = "NOT SHOW";
            }
        }
    }
}
