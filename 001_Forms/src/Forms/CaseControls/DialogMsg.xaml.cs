/*
 * A chat-bubble user control that displays one DMessage. Each constructor styles the bubble from
 * the message's direction, addressee, send-failure count and sender, and the second one also fills
 * a fixed-width vehicle card from a WFItem. The constructors store the message and its sender
 * number in fields. The mouse handlers read those fields to place a call, copy the text or resend
 * a failed message.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls
{

    public partial class DialogMsg : UserControl
    {
        /// <summary>
        /// The displayed message. The handlers read its envelope_id, id and text.
        /// </summary>
        public DMessage mitem;
        /// <summary>
        /// Number used by the call button. Each constructor overwrites it with the message's from
        /// value.
        /// </summary>
        public string phone = "0";            
    
        public DialogMsg(DMessage m)
        {
            mitem = m;
            InitializeComponent();
            if (m.InBound)
            {
                dBorder.Background = "#F2EFCA".ToBrush();
                MainFlow.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else
            {
                dBorder.Background = "#F0F0F0".ToBrush();
                MainFlow.HorizontalAlignment = HorizontalAlignment.Right;
            }                      
            // Runs after the direction branch, so a message addressed to "999" gets this
            // background and right alignment whatever its direction. A send failure below can
            // still recolour it.
            if (m.to_num == "999")
            {
                dBorder.Background = "#FFD5B4DE".ToBrush();
                MainFlow.HorizontalAlignment = HorizontalAlignment.Right;
            }
            MSG.Text = m.text;
            // The month format has two spaces before the day, and date and time are joined by " at
            // ".
            tDate.Content = m.date.ToString("MMM  dd, yyyy") + " at " + m.date.ToString("hh:mm tt");
            phone = m.from;
            PhoneToolTip.Content = phone;
            Error.Text = m.last_error;
            // A positive not_sended marks a failed send. The bubble is dimmed, tinted and prefixed
            // with an error line, and the resend button appears. Coming after the earlier
            // branches, this colour wins.
            if (m.not_sended > 0)
            {
                dBorder.Opacity = 0.7;
                MSG.Text = "Sending Error! \n " + MSG.Text;
                dBorder.Background = "#FFCFBABA".ToBrush();
                Resend.Visibility = Visibility.Visible;
            }
            if(m.user_id > 0)
            {
                Sender.Text = "Sent by " + DefaultData.Instance.GetNameOfUser(m.user_id);
            }
            // Numbers shorter than four characters, such as "0", hide the call button.
            if (phone.Length < 4)
            {
                PhoneBtn.Visibility = Visibility.Hidden;
            }
        }

        public DialogMsg(DMessage m,WFItem env)
        {            
            InitializeComponent();
            // Equal min and max widths pin the bubble to 370 pixels.
            this.MinWidth = 370;
            this.MaxWidth = 370;
            CarName.Content = env.GetYMM();
            CarOwner.Content = env.OwnerName;
            // The status name comes back through the out parameter.
            StatusConfig.Instance.GetNameStatus(env.Status, out string first);
            CarStatus.Content = first;
            CarInfo.Visibility = Visibility.Visible;
            mitem = m;
            if (m.InBound)
            {
                dBorder.Background = "#F2EFCA".ToBrush();
                MainFlow.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else
            {
                dBorder.Background = "#F0F0F0".ToBrush();
                MainFlow.HorizontalAlignment = HorizontalAlignment.Right;
            }            
            MSG.Text = m.text;
            tDate.Content = m.date.ToString("MMM  dd, yyyy at hh:mm tt");
            phone = m.from;
            PhoneToolTip.Content = phone;
            Error.Text = m.last_error;
            if (m.not_sended > 0)
            {
                dBorder.Opacity = 0.7;
                MSG.Text = "Sending Error! " + MSG.Text;
                dBorder.Background = "#FFCFBABA".ToBrush();                
                Resend.Visibility = Visibility.Visible;
            }
            if (m.user_id > 0)
            {
                Sender.Text = "Sent by " + DefaultData.Instance.GetNameOfUser(m.user_id);
            }
            if (phone.Length < 4)
            {
                PhoneBtn.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Raises a call event carrying the number, then records the call as a dialog message and
        /// as a second note under the same envelope.
        /// </summary>
        private void OwnImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrEmpty(phone))
            {
                WFEventManager.Event(this, Events.AsterStartCall, phone);
                DataReader.SendDialogMsg(mitem.envelope_id, "Calling to " + phone, true);
                DataReader.SetMitchellMSG(mitem.envelope_id, "Call made to " + phone);
            }
            else
            {
                // Shown only when the number is empty; short numbers are already handled by the
                // hidden button.
                WMessageBox.Show("the number is empty", false, false, false);
            }
        }

        private void MSG_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Copies the displayed text, which may include the error prefix.
            Clipboard.SetText(MSG.Text);
            WFEventManager.Event(this, Events.ShowErrorBaloon, "Message text copied to clipboard");
        }

        /// <summary>
        /// Asks for confirmation, then hides the button while awaiting the resend so it can't be
        /// pressed again. On success the normal outbound look returns. On failure the error styling
        /// is reapplied, the server's error text is shown and the button reappears.
        /// </summary>
        private async void Resend_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (WMessageBox.Show("Resend this message?", true, true, false) == DialogResult.OK)
            {
                Resend.Visibility = Visibility.Collapsed;
                var resp = await DataReader.ReSendDialogMsg(mitem.envelope_id, mitem.id);
                if (resp.res)
                {
                    dBorder.Background = "#F0F0F0".ToBrush();
                    dBorder.Opacity = 1;
                    MSG.Text = mitem.text;
                    Error.Text = "";
                }
                else
                {
                    dBorder.Opacity = 0.7;
                    MSG.Text = "Sending Error! " + mitem.text;
                    dBorder.Background = "#FFCFBABA".ToBrush();
                    Resend.Visibility = Visibility.Visible;
                    Error.Text = resp.err;
                }
            }
        }

    }
}
