/*
 * Dialog that lists an envelope's paint parts as checkable rows and saves the selection through
 * the data layer. The two-argument constructor stores the WFItem and the mode flag. Window_Loaded
 * then calls Generate, which loads the details and adds a CutInRow to DTable for each qualifying
 * part. Save_Click reads the checked rows, updates each detail, sends the joined references for
 * the envelope and closes the window. The caption and drag handlers mirror those of CustomWindow.
 */
using IxroVio.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// Логика взаимодействия для CutInWindow.xaml
    /// </summary>
    public partial class CutInWindow : Window
    {
        public WFItem env;
        /// <summary>
        /// When true, the dialog marks finished parts: only details already flagged CatInt are
        /// listed, and saving writes false instead of true.
        /// </summary>
        bool unCut;
        /// <summary>
        /// Leaves env null, so Generate returns without adding rows.
        /// </summary>
        public CutInWindow()
        {
            InitializeComponent();
        }
        public CutInWindow(WFItem _env, bool _unCut = false)
        {
            InitializeComponent();
            unCut = _unCut;
            env = _env;
            mTitle.Content = _unCut ? "Mark already painted (finished) parts" : "Choose parts to cut in";
        }
        public void Generate()
        {
            if (env == null)
                return;
            // Refills env.det_list from the data source on each call. Rows are appended to DTable
            // without clearing it, so a second call lists each part twice.
            env.det_list = DefaultData.Instance.GetDetails(env.Envelope_id);
            int n = 1;
            foreach (DetailItem det in env.det_list)
            {
                if (unCut && !det.CatInt)
                    continue;
                // A part is listed only if its oem_number is longer than four characters and its
                // part_type is one of the six codes below.
                if (det.oem_number.Length > 4)
                {
                    if (det.part_type == "PAN" || det.part_type == "PAE" || det.part_type == "PAA" || det.part_type == "PAL" || det.part_type == "PAO" || det.part_type == "PAM")
                    {
                        // n counts only added rows, so colours alternate by visible position: row
                        // 1 gets #979797, row 2 #7F7F7F, row 3 #979797 again.
                        string clr = "#979797";
                        if (n % 2 == 0)
                            clr = "#7F7F7F";
                        var cir = new CutInRow(det, unCut);
                        cir.brd1.Background = clr.ToBrush();
                        cir.brd2.Background = clr.ToBrush();
                        cir.brd3.Background = clr.ToBrush();
                        DTable.Children.Add(cir);
                        n++;
                    }
                }
            }
        }
        private void CloseEvent()
        {
            Close();
        }
        public void MClose()
        {
            Close();
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            int tag = 0;
            try
            {
                if (sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out tag);
                }
                switch (tag)
                {
                    case 1:
                        {
                            MClose();
                        }
                        break;
                    case 2:
                        {
                            if (this.WindowState == WindowState.Maximized)
                            {
                                this.WindowState = WindowState.Normal;
                            }
                            else
                            {
                                this.WindowState = WindowState.Maximized;
                            }
                        }
                        break;
                    case 3:
                        {
                            if (this.WindowState == WindowState.Minimized)
                            {
                                this.WindowState = WindowState.Normal;
                            }
                            else
                            {
                                this.WindowState = WindowState.Minimized;

                            }
                        }
                        break;
                }
            }
            catch { }
        }


        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            if (e.ClickCount == 2)
            {
                if (this.WindowState == WindowState.Normal)
                {
                    this.WindowState = WindowState.Maximized;
                }
                else
                {
                    this.WindowState = WindowState.Normal;
                }
            }
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// The Loader overlay stays until the window closes. env must already be set, because
        /// env.Envelope_id is read at the end.
        /// </summary>
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            MainGrid.Children.Add(new Loader());
            List<String> ids = new List<String>();
            foreach (var child in DTable.Children)
            {
                if (child is CutInRow)
                {
                    CutInRow row = (CutInRow)child;
                    // Indeterminate (null) checkboxes are skipped. Otherwise IsChecked prints as
                    // True or False and parses into par.
                    if (row.RCheck.IsChecked != null)
                    {
                        bool par;
                        Boolean.TryParse(row.RCheck.IsChecked.ToString(), out par);
                        if (par)
                        {
                            // Checked details are updated one at a time, each await finishing
                            // before the next row. In unCut mode the value written is false,
                            // otherwise true.
                            await DefaultData.Instance.SetCutIn(row.detail, unCut ? false : par);
                            ids.Add(row.detail.db_reference.ToString());
                        }
                    }
                }
            }
            // References are joined with commas, so checked rows with references 12 and 40 give
            // "12,40". With nothing checked, an empty string is still sent. The call runs on a
            // pool thread, and the window closes only after it completes.
            await Task.Run(() => DataReader.SetCutInParam(env.Envelope_id, String.Join(",", ids), unCut ? "false" : "true"));
            MClose();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Generate();
        }
    }
}
