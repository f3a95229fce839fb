/*
 * Case summary panel for the new-case flow. It collapses or expands the general-details section,
 * and sets the case envelope's transmit date either to now or to a back-dated value. It also adds
 * typed comments to the comment collection of the enclosing CaseNewFlow. The env field must be
 * assigned before the date handlers run, because both read its Envelope_id.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.NewCaseFlow
{
    /// <summary>
    /// Interaction logic for GeneralCaseInfo.xaml
    /// </summary>
    public partial class GeneralCaseInfo : ContentControl
    {
        /// <summary>
        /// Case record this panel acts on; the constructor leaves it unset, so it is assigned from
        /// outside.
        /// </summary>
        internal WFItem env;

        public GeneralCaseInfo()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A positive ActualHeight means the section is shown. Height 0 hides it, and NaN
            // returns it to automatic sizing. The button Tag records the state: "1" for collapsed,
            // "0" for expanded.
            if (xGeneral.ActualHeight > 0)
            {
                xGeneral.Height = 0;
                if (sender is Button)
                    ((Button)sender).Tag = "1";
            }
            else
            {
                xGeneral.Height = double.NaN;
                if (sender is Button)
                    ((Button)sender).Tag = "0";
            }
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Stores the new date through DataReader, then copies it to env and to the label so
            // the panel matches without a reload.
            DataReader.Updatetransmitt(env.Envelope_id);
            env.transmit_date = DateTime.Now;
            lblUpdt.Text = DateTime.Now.ToString("MMM  dd, yyyy");
        }

        private void TextBlock_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (WMessageBox.Show("Are you sure want to archive this case?", true, true) == DialogResult.OK)
                {
                    // Back-dates from today's midnight by DaysRead plus 15 days; with DaysRead 30,
                    // the date becomes 45 days ago.
                    DateTime OldTime = DateTime.Today.AddDays(0 - (WFSettings.Instance.DaysRead + 15));
                    DataReader.Updatetransmitt(env.Envelope_id, OldTime);
                    env.transmit_date = OldTime;
                    lblUpdt.Text = OldTime.ToString("MMM  dd, yyyy");
                    // Raises CaseDeleted with the envelope id as JSON, then closes the hosting
                    // CaseDetailWindow if one is found among the parents.
                    WFEventManager.Event(null, Events.CaseDeleted, JObject.Parse(JsonConvert.SerializeObject(new { EnvelopeID = env.Envelope_id })));
                    var wndparent = ControlHelper.GetParrentObj(this, "CaseDetailWindow");
                    if (wndparent != null)
                    {
                        ((CaseDetailWindow)wndparent).MClose();
                    }
                }
            }
            catch
            {

            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(AddCommentTextBox.Text)) return;
            var parentForm = ControlHelper.GetParrentObj(this, "CaseNewFlow");
            // The comment is kept only when an enclosing CaseNewFlow with a non-null
            // CommentCollection exists; the new CaseComLine row shares that collection.
            if (parentForm != null && parentForm is CaseNewFlow)
            {
                if (((CaseNewFlow)parentForm).CommentCollection != null)
                {
                    ((CaseNewFlow)parentForm).CommentCollection.AddItem(AddCommentTextBox.Text);
                    CaseComLine ctrl = new CaseComLine(env, -1, AddCommentTextBox.Text, ((CaseNewFlow)parentForm).CommentCollection);
                    xCommentStackPanel.Children.Add(ctrl);
                }
            }

        }
    }
}
