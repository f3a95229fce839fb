/*
 * Shows a scrollable list of message or call cards, filled from shared data when the control is
 * created. The constructor chosen sets the mode: one envelope's messages, recent inbound messages
 * from all envelopes, or the call list. The Tag "calls" marks call mode, and the close and
 * collapse handlers use it to choose which MainWindow panel and static flag to update. Mouse drag
 * scrolls the list through the offset and point saved on press.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using IxroVio.Data;
using IxroVio.Forms.Controls.mForms;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Логика взаимодействия для ChatFlow.xaml
    /// </summary>
    public partial class ChatFlow : UserControl
    {
        /// <summary>
        /// Envelope whose messages Load shows; it stays 0 unless the envelope constructor sets it.
        /// </summary>
        long env_id =0;
        /// <summary>
        /// Set only by the call-list constructor; the handlers here check Tag, not this field.
        /// </summary>
        public bool isCalls;
        public ChatFlow(long env_id)
        {
            InitializeComponent();
            this.env_id = env_id;
            Load();
        }
        public ChatFlow()
        {
            InitializeComponent();
            LoadAll();
        }
        /// <summary>
        /// Scroll offset and mouse point saved on press; mScroll_MouseMove measures drag distance
        /// from them.
        /// </summary>
        double hOff = 0;
        Point scrollMousePoint = new Point(0, 0);
        public ChatFlow(bool v)
        {
            InitializeComponent();
            isCalls = v;
            LoadCalls();
            this.Tag = "calls";
            cTitle.Content = "Calls";
        }
        /// <summary>
        /// Rebuilds the list from DefaultData.Instance.wfCalls. A call with a positive env_id also
        /// gets its related item looked up, and the result of that lookup is not checked here. An
        /// exception is logged and ends the loop, so only the cards added before it stay.
        /// </summary>
        public void LoadCalls()
        {
            Dialog.Children.Clear();
            bottomText.Visibility = Visibility.Hidden;
            try
            {
                foreach(var item in DefaultData.Instance.wfCalls)
                {
                    if(item.env_id>0)
                    {
                        DefaultData.Instance.GetItem(item.env_id, out var oitem, false, false);
                        CallCard NdialogMsg = new CallCard(item, oitem);
                        Dialog.Children.Add(NdialogMsg);
                        mScroll.ScrollToEnd();
                    }
                    else
                    {
                        CallCard NdialogMsg = new CallCard(item);
                        Dialog.Children.Add(NdialogMsg);
                        mScroll.ScrollToEnd();
                    }
                }
                
            }
            catch(Exception e)
            {
                Logger.LightSave(e);
            }
        }
        /// <summary>
        /// Shows the loader, reads all messages, then adds a card for each one whose envelope_id
        /// equals env_id, in the order it was read.
        /// </summary>
        public async void Load()
        {
            this.loader.Visibility = Visibility.Visible;
            Controls.Loader lload = new Controls.Loader();
            // The placeholder loader sits in the list only while the read is awaited; Clear
            // removes it before cards are added.
            Dialog.Children.Add(lload);
            List<DMessage> messages = await DataReader.ReadMessges();
            Dialog.Children.Clear();
            loader.Visibility = Visibility.Hidden;
            foreach (var item in messages)
            {
                if(item.envelope_id==this.env_id)
                {
                    await Dialog.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        DialogMsg NdialogMsg = new DialogMsg(item);
                        Dialog.Children.Add(NdialogMsg);
                        mScroll.ScrollToEnd();
                    }));
                }
            }
        }
        /// <summary>
        /// Fills the list with inbound messages only. Each card opens its case window when clicked,
        /// and a card that has a matching case item is built together with that item.
        /// </summary>
        public async void LoadAll()
        {
            this.loader.Visibility = Visibility.Visible;
            Controls.Loader lload = new Controls.Loader();
            Dialog.Children.Add(lload);
            List<DMessage> messages = await DataReader.ReadMessges();
            Dialog.Children.Clear();
            loader.Visibility = Visibility.Hidden;
            // With more than 20 messages the list is walked from the end, and each card is
            // inserted at the top. That keeps list order from top to bottom while showing only the
            // newest messages.
            if (messages.Count > 20)
            {
                int cnt = 0;
                for (int i = messages.Count - 1; i > 0; i--)
                {
                    var item = messages[i];
                    if (!item.InBound)
                    {
                        continue;
                    }
                    cnt++;
                    await Dialog.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (DefaultData.Instance.GetItem(item.envelope_id, out WFItem citem, false, false))
                        {
                            DialogMsg NdialogMsg = new DialogMsg(item, citem);
                            NdialogMsg.Cursor = Cursors.Hand;
                            NdialogMsg.MaxWidth = 300;
                            NdialogMsg.MSG.Text = NdialogMsg.MSG.Text;
                            NdialogMsg.MouseDown += CaseClick;
                            Dialog.Children.Insert(0, NdialogMsg);
                            mScroll.ScrollToEnd();
                        }
                        else
                        {
                            DialogMsg NdialogMsg = new DialogMsg(item);
                            NdialogMsg.Cursor = Cursors.Hand;
                            NdialogMsg.MaxWidth = 300;
                            NdialogMsg.MSG.Text = NdialogMsg.MSG.Text;
                            NdialogMsg.MouseDown += CaseClick;
                            Dialog.Children.Insert(0, NdialogMsg);
                            mScroll.ScrollToEnd();
                        }
                    }));
                    // cnt is checked after the card is queued, so the loop stops once the 21st
                    // inbound message has been added.
                    if (cnt > 20)
                    {
                        break;
                    }
                    // The 30 ms sleep runs on a worker thread, so the UI thread stays free and
                    // cards appear one at a time.
                    await Task.Run(delegate
                    {
                        Thread.Sleep(30);
                    });
                }
            }
            else
            {
                
                // With 20 or fewer messages, every inbound one is appended in list order.
                foreach (var item in messages)
                {
                    if (!item.InBound)
                    {
                        continue;
                    }
                    await Dialog.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (DefaultData.Instance.GetItem(item.envelope_id, out WFItem citem, false, false))
                        {
                            DialogMsg NdialogMsg = new DialogMsg(item, citem);
                            NdialogMsg.Cursor = Cursors.Hand;
                            NdialogMsg.MaxWidth = 300;
                            NdialogMsg.MSG.Text = NdialogMsg.MSG.Text;
                            NdialogMsg.MouseDown += CaseClick;
                            Dialog.Children.Add(NdialogMsg);
                            mScroll.ScrollToEnd();
                        }
                        else
                        {
                            DialogMsg NdialogMsg = new DialogMsg(item);
                            NdialogMsg.Cursor = Cursors.Hand;
                            NdialogMsg.MaxWidth = 300;
                            NdialogMsg.MSG.Text = NdialogMsg.MSG.Text;
                            NdialogMsg.MouseDown += CaseClick;
                            Dialog.Children.Add(NdialogMsg);
                            mScroll.ScrollToEnd();
                        }
                    }));
                    await Task.Run(delegate
                    {
                        Thread.Sleep(30);
                    });
                }
            }
            
        }

        /// <summary>
        /// Opens a CaseDetailWindow only when the clicked card's message has a positive
        /// envelope_id. Any exception here, such as a sender that is not a DialogMsg, is ignored.
        /// </summary>
        private void CaseClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DialogMsg c = (DialogMsg)sender;
                if(c.mitem.envelope_id>0)
                {
                    CaseDetailWindow cdetail = new CaseDetailWindow(c.mitem.envelope_id);
                    cdetail.Show();
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// When the control sits inside a MainWindow, hides the calls or SMS panel, as chosen by
        /// the "calls" Tag, and clears the matching static show flag. The control is then removed
        /// from its parent in either case.
        /// </summary>
        private void CClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var p = Helpers.ControlHelper.GetParrentObj(this, "MainWindow");
            if(p is MainWindow)
            {
                MainWindow m = (MainWindow)p;
                if(this.Tag!=null && this.Tag.ToString()=="calls")
                {
                    m.gr_calls.Visibility = Visibility.Hidden;
                    MainWindow.call_show_now = false;
                }
                else
                {
                    m.gr_sms.Visibility = Visibility.Hidden;
                    MainWindow.sms_show_now = false;
                }
                
            }
            Helpers.ControlHelper.RemoveFromParent(this);
        }

        /// <summary>
        /// Saves the offset and pointer position at press; the move handler needs them to scroll by
        /// the drag distance.
        /// </summary>
        private void mScroll_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            hOff = mScroll.VerticalOffset;
            scrollMousePoint = e.GetPosition(mScroll);
        }

        /// <summary>
        /// Scrolls by the distance the pointer has moved since the press. For example, a press at
        /// Y=100 with offset 50, then a move to Y=60, gives offset 50 + 40 = 90, so dragging up
        /// moves the content up.
        /// </summary>
        private void mScroll_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                mScroll.ScrollToVerticalOffset(hOff + (scrollMousePoint.Y - e.GetPosition(mScroll).Y));
            }
        }

        /// <summary>
        /// Shows the matching MainWindow panel, colours it from the current show flag, then hides
        /// this control. The control is hidden, not removed, so it keeps its loaded cards.
        /// </summary>
        private void gr_sv_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var p = Helpers.ControlHelper.GetParrentObj(this, "MainWindow");
            if (p is MainWindow)
            {
                MainWindow m = (MainWindow)p;
                if (this.Tag != null && this.Tag.ToString() == "calls")
                {


                    m.gr_calls.Visibility = Visibility.Visible;
                    MainWindow.SetColorBoolPlace(m.gr_calls, MainWindow.call_show_now);

                }
                else
                {
                    m.gr_sms.Visibility = Visibility.Visible;
                    MainWindow.SetColorBoolPlace(m.gr_sms, MainWindow.sms_show_now);
                }

            }
            this.Visibility = Visibility.Hidden;
        }
    }
}
