/*
 * A borderless WPF window for viewing and changing the named parameters of one envelope. The
 * WFItem constructor stores the item's envelope id and puts the GetYMM text in the Car label. The
 * caller must call Load, which reads the parameters through DataReader and adds one
 * EditCaseParamRow per parameter to nStack while a loader is shown. Button_Click_2 appends blank
 * rows. Button_Click_1 closes the window, then writes the edited rows and deletes the marked rows
 * through both DataReader and DefaultData.Instance.
 */
using IxroVio.Data;
using IxroVio.Forms.CaseControls.MiniForms;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Interaction logic for EditParamsWindow.xaml
    /// </summary>
    public partial class EditParamsWindow : Window
    {
        /// <summary>
        /// Stays 0 when the parameterless constructor is used, so Load and the save handler make no
        /// data calls; only a positive id is used.
        /// </summary>
        private long env_id = 0;
        public EditParamsWindow()
        {
            InitializeComponent();
        }
        public EditParamsWindow(WFItem it)
        {
            InitializeComponent();
            Car.Content = it.GetYMM();
            env_id = it.Envelope_id;
        }
        /// <summary>
        /// As async void, callers cannot await it. Each call appends rows without clearing nStack
        /// first, and the loader is cleared only after the loop.
        /// </summary>
        public async void Load()
        {
            SetLoader(1);
            if(env_id > 0)
            {
                var uts = await DataReader.ReadAddItems(env_id);
                foreach (WFItemParam p in uts.case_params)
                {
                    // Loaded rows pass false as the third argument, while blank rows from
                    // Button_Click_2 pass true.
                    EditCaseParamRow r = new EditCaseParamRow(p.param, p.value, false);
                    nStack.Children.Add(r);
                }
            }
            SetLoader(0);
        }
        private void CloseEvent()
        {
            Close();
        }
        public void MClose()
        {
            this.Close();
        }
        /// <summary>
        /// The clicked Grid's Tag picks the action: 1 closes, 2 toggles maximized, and 3 toggles
        /// minimized. A non-Grid sender or a non-numeric tag leaves 0, so nothing happens, and any
        /// exception, such as a null Tag, is swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int TagAsI = 0;
                if (sender is Grid g)
                {
                    if (int.TryParse(g.Tag.ToString(), out int s))
                    {
                        TagAsI = s;
                    }
                }
                switch (TagAsI)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        if (this.WindowState == System.Windows.WindowState.Maximized) { WindowState = System.Windows.WindowState.Normal; } else { WindowState = System.Windows.WindowState.Maximized; }
                        break;
                    case 3:
                        if (this.WindowState == System.Windows.WindowState.Minimized) { WindowState = System.Windows.WindowState.Normal; } else { WindowState = System.Windows.WindowState.Minimized; }
                        break;

                }
            }
            catch { }
        }

        /// <summary>
        /// A left double click toggles between maximized and normal, and then every left press
        /// starts DragMove.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (e.ClickCount == 2)
                {
                    //toggling the windows state
                    if (this.WindowState == WindowState.Normal)
                    { WindowState = WindowState.Maximized; }
                    else
                    { WindowState = WindowState.Normal; }
                }
            }
            if (e.ChangedButton == MouseButton.Left)
            { this.DragMove(); }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MClose();
        }

        /// <summary>
        /// The rows stay in nStack after Close, so the loop can still read them. A row that is both
        /// edited and marked for deletion is set first and then deleted. Rows with an empty par are
        /// skipped.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            MClose();
            if (env_id > 0)
            {
                foreach (var sch in nStack.Children)
                {
                    if (sch is EditCaseParamRow c)
                    {
                        if (c.IsEdit && !string.IsNullOrEmpty(c.par))
                        {
                            DataReader.SetCaseParam(env_id, c.par, c.val);
                            DefaultData.Instance.SetCaseParam(env_id, c.par, c.val);
                        }
                        if (c.IsDelete && !string.IsNullOrEmpty(c.par))
                        {
                            DataReader.DeleteCaseParam(env_id, c.par);
                            DefaultData.Instance.DeleteCaseParam(env_id, c.par);
                        }
                    }
                }
            }
        }

        private void hScroll_MouseMove(object sender, MouseEventArgs e)
        {
           
        }

        private void hScroll_MouseDown(object sender, MouseButtonEventArgs e)
        {
          
        }

        private void mGrig_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }
        /// <summary>
        /// An x of 1 shows a new loader, and any other value clears it. The worker thread only
        /// queues the change with BeginInvoke, and Join waits for that queuing, not for the UI
        /// update. The update itself runs later on the UI thread, for example once Load reaches its
        /// await.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread sss = new Thread(() =>
                {

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Clearing first keeps a single loader when SetLoader(1) is called more
                        // than once.
                        Loader.Children.Clear();
                        Forms.Controls.Loader l = new Controls.Loader();
                        Loader.Children.Add(l);
                    }));
                });
                sss.Start();
                sss.Join();
            }
            else
            {
                Thread sss = new Thread(() =>
                {

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });
                sss.Start();
                sss.Join();
            }
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            EditCaseParamRow r = new EditCaseParamRow("", "", true);
            nStack.Children.Add(r);
        }
    }
}
