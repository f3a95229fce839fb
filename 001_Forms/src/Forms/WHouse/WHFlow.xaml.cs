/*
 * Hosts a warehouse screen that shows one view at a time in the mWHFlow panel. On construction it
 * adds a NewWHMenu and forwards that menu's search event to the current view. It then loads sublet
 * vendors asynchronously and shows the invoice view. Clicking a menu label picks a view from the
 * label's numeric Tag, and each view method swaps the panel content, highlights the matching label
 * and toggles the Loader overlay. A HeightConverter is also declared for bindings that subtract a
 * fixed margin from a height.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse
{
    /// <summary>
    /// Interaction logic for WHFlow.xaml
    /// </summary>
    public partial class WHFlow : ContentControl
    {
        public WHFlow()
        {
            InitializeComponent();
            // Gnrt is async void, so the constructor returns before vendors are loaded, and the
            // invoice view appears only after that await completes.
            Gnrt();
        }


        private async void Gnrt()
        {
            SetLoader(1);
            NewWHMenu nwMenu = new NewWHMenu();
            nwMenu.wHSearch += Search;
            BtnsSrch.Children.Add(nwMenu);

            mWHFlow.Children.Clear();
            // The continuation resumes on the UI thread, so Getinvoices can modify the panels
            // directly.
            await DataReader.GetSubletVendors();
            SetLoader(0);
            Getinvoices();

        }


        /// <summary>
        /// Only WHCaseFlow and WPartFlow views accept a search. With any other view or an empty
        /// panel the call does nothing, and exceptions thrown by the view's Search are swallowed.
        /// </summary>
        private void Search(object sender, object data, bool srch)
        {
            if(mWHFlow.Children.Count > 0)
            {
                try
                {
                    if(mWHFlow.Children[0] is WHCaseFlow)
                    {
                        ((WHCaseFlow)mWHFlow.Children[0]).Search(data, srch);
                    }

                    if (mWHFlow.Children[0] is WPartFlow)
                    {
                        ((WPartFlow)mWHFlow.Children[0]).Search(data, srch);
                    }
                }
                catch { }
            }
        }

        #region Scroll
        private void EstBTMenu_MouseWheel(object sender, MouseWheelEventArgs e)
        {

        }

        private void HScroll_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void HScroll_MouseMove(object sender, MouseEventArgs e)
        {

        }
        #endregion


        /// <summary>
        /// An x of 1 shows a fresh Loader control, and any other value clears it. The helper thread
        /// only posts the change with BeginInvoke, so Join returns once the work is queued, not
        /// once it has run. When called from the UI thread, the posted change runs later, in queue
        /// order, after the caller has finished its own work.
        /// </summary>
        public void SetLoader(int x)
        {

            if (x == 1)
            {
                Thread threadSetClr = new Thread(() =>
                {

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        // Clearing first keeps at most one Loader in the overlay, even if
                        // SetLoader(1) is queued twice.
                        Loader.Children.Clear();

                        Controls.Loader j = new Controls.Loader();
                        Loader.Children.Add(j);

                    }));
                });

                threadSetClr.Start();
                threadSetClr.Join();
            }

            else
            {
                Thread threadSetClr = new Thread(() =>
                {

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });

                threadSetClr.Start();
                threadSetClr.Join();
            }
        }


        /// <summary>
        /// Each view method follows the same order: loader on, clear the panel so only one view is
        /// hosted, add the new view, highlight its label number, loader off. The number passed to
        /// SetLabel must equal the Tag of the menu label that opens that view.
        /// </summary>
        public void GenCases()
        {
            SetLoader(1);

            mWHFlow.Children.Clear();
            WHCaseFlow pre = new WHCaseFlow();
            mWHFlow.Children.Add(pre);
            SetLabel(1);
            SetLoader(0);
        }

        public void GenParts()
        {
            SetLoader(1);

            mWHFlow.Children.Clear();
            WPartFlow pre = new WPartFlow();
            mWHFlow.Children.Add(pre);
            SetLabel(2);
            SetLoader(0);
        }


        public void Getinvoices()
        {
            SetLoader(1);

            mWHFlow.Children.Clear();
            WHInvoiceFlow pre = new WHInvoiceFlow();
            mWHFlow.Children.Add(pre);
            SetLabel(3);
            SetLoader(0);
        }


        /// <summary>
        /// Tags are parsed as integers, and an unparseable tag yields 0, so that label is always
        /// shown as inactive. A child that is not a Label, or that has a null Tag, throws, and the
        /// catch skips it. For example, SetLabel(3) highlights the label tagged 3 and resets all
        /// the others.
        /// </summary>
        private void SetLabel(int x)
        {
            foreach (var child in WHMenu.Children)
            {
                try
                {
                    int xx;
                    _ = int.TryParse(((Label)child).Tag.ToString(), out xx);

                    if (xx == x)
                    {
                        ((Label)child).Foreground = Extensions.ToBrush("#4D80EF");
                        ((Label)child).Background = Extensions.ToBrush("#444141");
                    }

                    else
                    {
                        ((Label)child).Foreground = Extensions.ToBrush("#979797");
                        ((Label)child).Background = Extensions.ToBrush("#343434");
                    }
                }
                catch { }
            }
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label)
            {
                try
                {
                    // A Tag that is not a number maps to 0. Like 10 or any other unlisted value,
                    // it matches no case, so the click is ignored.
                    int type = int.TryParse(((Label)sender).Tag.ToString(), out int x) ? x : 0;

                    switch (type)
                    {
                        case 1:
                            GenCases();
                            break;

                        case 2:
                            GenParts();
                            break;

                        case 3:
                            Getinvoices();
                            break;
                        case 4:
                            GetPayRolls();
                            break;
                        case 5:
                            GetSearchInv();
                            break;
                        case 6:
                            GetROList();
                            break;
                        // Tags 7 and 11 both open MaterialFlow and differ only in the boolean
                        // passed to its constructor.
                        case 7:
                            GetMaterials();
                            break;
                        case 8:
                            GetUsersStat();
                            break;
                        case 9:
                            GetInvStatments();
                            break;
                        case 11:
                            GetStoreParts();
                            break;

                    }
                }
                catch { }
            }
        }

        private  void GetInvStatments()
        {
            SetLoader(1);
            mWHFlow.Children.Clear();
            InvStatmentFlow sta = new InvStatmentFlow();
            mWHFlow.Children.Add(sta);
            SetLabel(9);
            SetLoader(0);
        }

        private void GetUsersStat()
        {
            SetLoader(1);
            mWHFlow.Children.Clear();
            UserPayStatFlow PAy = new UserPayStatFlow();
            mWHFlow.Children.Add(PAy);
            SetLabel(8);
            SetLoader(0);
        }

        private void GetSearchInv()
        {
            SetLoader(1);
            mWHFlow.Children.Clear();
            SrchInvFlow PAy = new SrchInvFlow();
            mWHFlow.Children.Add(PAy);
            SetLabel(5);
            SetLoader(0);
        }

        private void GetROList()
        {
            SetLoader(1);
            mWHFlow.Children.Clear();
            ROListFlow rl = new ROListFlow();
            mWHFlow.Children.Add(rl);
            SetLabel(6);
            SetLoader(0);
        }

        private void GetMaterials()
        {
            SetLoader(1);
            mWHFlow.Children.Clear();
            MaterialFlow rl = new MaterialFlow(true);
            mWHFlow.Children.Add(rl);
            SetLabel(7);
            SetLoader(0);
        }

        private void GetStoreParts()
        {
            SetLoader(1);
            mWHFlow.Children.Clear();
            MaterialFlow rl = new MaterialFlow(false);
            mWHFlow.Children.Add(rl);
            SetLabel(11);
            SetLoader(0);
        }

        private void GetPayRolls()
        {
            SetLoader(1);
            mWHFlow.Children.Clear();
            PayRollFlow rl = new PayRollFlow();
            mWHFlow.Children.Add(rl);
            SetLabel(4);

            SetLoader(0);
        }

        private void MainPlace_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }

    /// <summary>
    /// Subtracts 80 from a bound height, so 600 becomes 520. The value must be a boxed double, or
    /// the unboxing cast throws. ConvertBack throws, so bindings that use this converter must be
    /// one-way.
    /// </summary>
    public class HeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value - 80;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
