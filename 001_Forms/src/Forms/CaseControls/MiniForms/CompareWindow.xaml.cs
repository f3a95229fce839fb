/*
 * Shows two estimates side by side: a left one (ems, kept in est) and a right one (env, kept in
 * est1). Each line is color-coded against the line on the other side that has the same
 * db_reference, and the user can filter lines by labor type while price and hour totals follow the
 * filter. The constructor fills both panels and both date dropdowns from the static
 * EstimatesListWindow.cmpEst list. Picking a date swaps est or est1 and calls Date12 to rebuild
 * both sides. Hovering over or opening the dropdowns repaints rows in every open
 * EstimatesListWindow through their CurrentColor strings, and closing through MClose resets those
 * rows.
 */
using IxroVio.Data.EMS;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using IxroVio.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for CompareWindow.xaml
    /// </summary>
    public partial class CompareWindow : Window
    {
        /// <summary>
        /// Left-side estimate. Date_SelectionChanged replaces it, and LUpload_Click and the null
        /// checks in both SelectionChanged handlers read it.
        /// </summary>
        public CompareEstimate est;
        /// <summary>
        /// Right-side estimate. DateEnv_SelectionChanged replaces it, and RUpload_Click reads it.
        /// </summary>
        public CompareEstimate est1;
        /// <summary>
        /// Distinct labor types of the left lines, rebuilt from cmpestlineEms1 after each line is
        /// added. They feed the LaborCmb labels.
        /// </summary>
        List<String> cmpestlineEms = new List<string>();
        List<String> cmpestlineEnv = new List<string>();
        /// <summary>
        /// Raw, possibly repeating labor types collected line by line. Date12 clears these before
        /// refilling, but the constructor and Date_SelectionChanged only append.
        /// </summary>
        List<String> cmpestlineEms1 = new List<string>();
        List<String> cmpestlineEnv1 = new List<string>();
        /// <summary>
        /// Label items for the two labor-type combo boxes. The first item is "All", which the
        /// filter handlers treat as "show every line".
        /// </summary>
        List<Label> cmpEstLab = new List<Label>();
        List<Label> cmpEnvLab = new List<Label>();
        /// <summary>
        /// Running price and hour sums for each side. Date12 zeroes all four before summing again;
        /// the constructor starts from the field initializers.
        /// </summary>
        double totalEms = 0;
        double totalEnv = 0;
        double TotalHrsEms = 0;
        double TotalHrsEnv = 0;
        /// <summary>
        /// Parameterless constructor that sets only the XAML and the language data context, so both
        /// panels and both dropdowns stay empty.
        /// </summary>
        public CompareWindow()
        {
            InitializeComponent();
            this.DataContext = LanguageVM.INS;
        }

        /// <summary>
        /// Marks each line in items by comparing it with the first line in detailItems that has the
        /// same db_reference. All six compare brushes turn Orange when there is no counterpart.
        /// Otherwise each field gets DarkSeaGreen when equal or Red when different. For example,
        /// db_reference 5 with qty 2 against qty 3 on the other side gives a red ChkCompareQty and
        /// leaves the other five fields to their own checks. The brushes are set on the items
        /// themselves, and the same list is returned.
        /// </summary>
        public List<IxroVio.Data.DetailItem> CompareItems(List<IxroVio.Data.DetailItem> detailItems, List<IxroVio.Data.DetailItem> items)
        {
            SolidColorBrush Orange = Brushes.Orange;
            SolidColorBrush red = Brushes.Red;
            SolidColorBrush same = Brushes.DarkSeaGreen;
            foreach (var item in items)
            {
                // The search is linear, so each call costs items × detailItems comparisons. If
                // several lines share a db_reference, only the first is used as the counterpart.
                var item2 = detailItems.FirstOrDefault(x => x.db_reference == item.db_reference);
                // No line on the other side has this db_reference, so the line exists on one side
                // only.
                if (item2 == null)
                {
                    item.ChkCompareDesc = Orange;
                    item.ChkCompareQty = Orange;
                    item.ChkCompareHours = Orange;
                    item.ChkComparePrice = Orange;
                    item.ChkCompareLabrType = Orange;
                    item.ChkCompareOp = Orange;
                }
                else
                {
                    //QTY CHECK
                    if (item.qty == item2.qty)
                    {
                        // Fields are compared with ==, so the values must match exactly to count
                        // as the same.
                        item.ChkCompareQty = same;
                    }
                    else
                    {
                        item.ChkCompareQty = red;
                    }
                    //HOURS CHECK
                    if (item.mod_db_hours == item2.mod_db_hours)
                    {
                        item.ChkCompareHours = same;
                    }
                    else
                    {
                        item.ChkCompareHours = red;
                    }
                    //PRICE CHECK
                    if (item.act_price == item2.act_price)
                    {
                        item.ChkComparePrice = same;
                    }
                    else
                    {
                        item.ChkComparePrice = red;
                    }
                    //DESCRIPTION CHECK
                    if (item.line_description == item2.line_description)
                    {
                        item.ChkCompareDesc = same;
                    }
                    else
                    {
                        item.ChkCompareDesc = red;
                    }
                    //LABOR TYPE
                    if (item.labor_type == item2.labor_type)
                    {
                        item.ChkCompareLabrType = same;
                    }
                    else
                    {
                        item.ChkCompareLabrType = red;
                    }
                    //OPERATION TYPE
                    if (item.operation_type == item2.operation_type)
                    {
                        item.ChkCompareOp = same;
                    }
                    else
                    {
                        item.ChkCompareOp = red;
                    }
                }
            }
            // This is the list passed in, now carrying the compare brushes.
            return items;
        }

        /// <summary>
        /// Rebuilds both panels from scratch for the pair ems/env. Both SelectionChanged handlers
        /// call it after swapping est or est1. It colors each side against the other, fills the
        /// header fields, wraps every line in a clickable Grid, recomputes totals, and rebinds the
        /// labor-type combo boxes.
        /// </summary>
        public void Date12(CompareEstimate ems, CompareEstimate env)
        {
            // Both panels are cleared first, so lines added by an earlier call or by a caller are
            // removed.
            DetailsEnv.Children.Clear();
            Details.Children.Clear();
            ems.Details = CompareItems(env.Details, ems.Details);
            Veh.Text = ems.Year + " " + ems.Make + " " + ems.Model;
            EstimateID.Text = ems.EstimateID;
            Owner.Text = ems.FirstName + " " + ems.LastName;
            Phone.Text = ems.Phone;
            Email.Text = ems.Email;
            Claim.Text = ems.Claim;
            Total.Text = ems.Total.ToString("F2");
            DedBet.Text = ems.Deductible.ToString("F2") + " / " + ems.Betterment.ToString("F2");
            // Only the raw list and the totals are reset. cmpestlineEms is replaced inside the
            // loop, so with no left details it keeps its earlier value.
            cmpestlineEms1.Clear();
            totalEms = 0;
            totalEnv = 0;
            TotalHrsEms = 0;
            TotalHrsEnv = 0;
            foreach (var det in ems.Details)
            {
                var caseEst = new CompareEstLine(det);
                var Estgrid = new Grid();
                Estgrid.MouseDown += GrSel_MouseDown;
                // Uid holds db_reference so GrSel_MouseDown can find the matching grid in the
                // other panel. Tag starts at "0", and GrSel_MouseDown compares against it.
                Estgrid.Uid = caseEst.det.db_reference.ToString();
                Estgrid.Background = "#303339".ToBrush();
                Estgrid.Tag = "0";
                Estgrid.Children.Add(caseEst);
                cmpestlineEms1.Add(caseEst.LaborType.Text);
                totalEms += Convert.ToDouble(caseEst.Price.Text);
                TotalHrsEms += Convert.ToDouble(caseEst.Hours.Text);
                // The distinct list is recomputed after every line. The result is each labor type
                // once, in first-seen order, for example Body, Paint, Body → Body, Paint.
                cmpestlineEms = cmpestlineEms1.Distinct().ToList();
                Details.Children.Add(Estgrid);
            }
            // ems.Details is already the colored list, so the right side is compared against the
            // same items shown on the left.
            env.Details = CompareItems(ems.Details, env.Details);
            VehEnv.Text = env.Year + " " + env.Make + " " + env.Model;
            EstimateIDEnv.Text = env.EstimateID;
            OwnerEnv.Text = env.FirstName + " " + env.LastName;
            PhoneEnv.Text = env.Phone;
            EmailEnv.Text = env.Email;
            ClaimEnv.Text = env.Claim;
            TotalEnv.Text = env.Total.ToString("F2");
            DedBetEnv.Text = env.Deductible.ToString("F2") + " / " + env.Betterment.ToString("F2");
            cmpestlineEnv1.Clear();
            foreach (var det in env.Details)
            {
                var caseEst = new CompareEstLine(det);
                var Envgrid = new Grid();
                Envgrid.MouseDown += GrSel_MouseDown;
                Envgrid.Uid = caseEst.det.db_reference.ToString();
                Envgrid.Background = "#303339".ToBrush();
                Envgrid.Tag = "0";
                Envgrid.Children.Add(caseEst);
                cmpestlineEnv1.Add(caseEst.LaborType.Text);
                totalEnv += Convert.ToDouble(caseEst.Price.Text);
                TotalHrsEnv += Convert.ToDouble(caseEst.Hours.Text);
                cmpestlineEnv = cmpestlineEnv1.Distinct().ToList();
                DetailsEnv.Children.Add(Envgrid);
            }
            // Two separate "All" labels are needed, because a WPF element can appear in only one
            // combo box at a time.
            Label labelEMS = new Label()
            {
                Content = "All",
                Foreground = Brushes.White
            };
            Label labelENV = new Label()
            {
                Content = "All",
                Foreground = Brushes.White
            };
            // The label lists are rebuilt from the distinct type lists, with "All" first.
            cmpEstLab.Clear();
            cmpEnvLab.Clear();
            cmpEnvLab.Add(labelENV);
            cmpEstLab.Add(labelEMS);

            foreach (var item in cmpestlineEms)
            {
                Label label = new Label()
                {
                    Content = item,
                    Foreground = Brushes.White
                };
                cmpEstLab.Add(label);
            }
            foreach (var item in cmpestlineEnv)
            {
                Label label = new Label()
                {
                    Content = item,
                    Foreground = Brushes.White
                };
                cmpEnvLab.Add(label);
            }
            // Distinct here compares Label references, and each label is a new object.
            cmpEstLab = cmpEstLab.Distinct().ToList();
            // The source is set to null first, so the combo box rebinds even when the same list
            // instance is assigned again, as happens with cmpEnvLab.
            LaborCmb.ItemsSource = null;
            LaborCmbEnv.ItemsSource = null;
            LaborCmb.ItemsSource = cmpEstLab;
            LaborCmbEnv.ItemsSource = cmpEnvLab;
            // The footer totals show the unfiltered sums. Changing a combo box selection later
            // replaces them with filtered sums.
            totalPrice.Content = totalEms.ToString();
            totalHrsEms.Content = TotalHrsEms.ToString();
            totalHrsEnv.Content = TotalHrsEnv.ToString();
            totalPriceEnv.Content = totalEnv.ToString();
        }
        /// <summary>
        /// Shows the Loader control when x is 1 and clears the Loader panel for any other value.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                // The background thread only queues the work on this window's Dispatcher, because
                // the UI elements belong to the UI thread.
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        Controls.Loader loader = new Controls.Loader();
                        Loader.Children.Add(loader);
                    }));
                });
                thread.Start();
                // Join waits for the helper thread to finish queuing, not for the queued action.
                // The loader change runs when the dispatcher reaches it after the calling code
                // yields.
                thread.Join();
            }
            else
            {
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });
                thread.Start();
                thread.Join();
            }

        }
        public CompareWindow(CompareEstimate ems, CompareEstimate env, int r)
        {
            InitializeComponent();
            this.DataContext = LanguageVM.INS;
            // The non-short-circuit & evaluates both null checks. Either one being null skips all
            // filling, but est and est1 are still assigned below.
            if (ems != null & env != null)
            {
                ems.Details = CompareItems(env.Details, ems.Details);
                Veh.Text = ems.Year + " " + ems.Make + " " + ems.Model;
                foreach (var cmp in EstimatesListWindow.cmpEst)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The label shows "date | total". Tag holds the full date format ("F")
                            // that the SelectionChanged handlers match against cmpEst. Uid holds
                            // the "MM/dd/yyyy HH:mm:ss" text that L_Mm matches against the rows of
                            // EstimatesListWindow.
                            Label labelDate = new Label()
                            {
                                Content =
                                        cmp.Date.ToString("MM/dd/yyyy") + " | " + cmp.Total.ToString(),
                                Foreground = System.Windows.Media.Brushes.White,
                                Tag = cmp.Date.ToString("F"),
                                Uid = cmp.Date.ToString("MM/dd/yyyy HH:mm:ss")
                            };
                            // Hovering over a date in the left dropdown marks the matching list
                            // row through L_Mm.
                            labelDate.MouseMove += L_MouseMove;
                            Date.Items.Add(labelDate);
                        }));
                }
                // Header fields are set in a queued dispatcher action, so they appear after the
                // constructor has returned.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    EstimateID.Text = ems.EstimateID;
                    Owner.Text = ems.FirstName + " " + ems.LastName;
                    Phone.Text = ems.Phone;
                    Email.Text = ems.Email;
                    Claim.Text = ems.Claim;
                    Total.Text = ems.Total.ToString("F2");
                    DedBet.Text = ems.Deductible.ToString("F2") + " / " + ems.Betterment.ToString("F2");
                }));
                // Here lines are added to the panel without a wrapping Grid. GrSel_MouseDown and
                // the labor filters look only inside Grid children, so they act on these lines
                // only after Date12 has rebuilt the panels.
                foreach (var det in ems.Details)
                {
                    var caseEst = new CompareEstLine(det);
                    cmpestlineEms1.Add(caseEst.LaborType.Text);
                    totalEms += Convert.ToDouble(caseEst.Price.Text);
                    TotalHrsEms += Convert.ToDouble(caseEst.Hours.Text);
                    cmpestlineEms = cmpestlineEms1.Distinct().ToList();
                    Details.Children.Add(caseEst);
                }
                // Coloring the right side is queued, so it runs after the synchronous loop below
                // has already created the right-hand CompareEstLine controls.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    env.Details = CompareItems(ems.Details, env.Details);
                    VehEnv.Text = env.Year + " " + env.Make + " " + env.Model;
                }));
                foreach (var cmp in EstimatesListWindow.cmpEst)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Label labelDate = new Label()
                        {
                            Content =
                                       cmp.Date.ToString("MM/dd/yyyy") + " | " + cmp.Total.ToString(),
                            Foreground = System.Windows.Media.Brushes.White,
                            Tag = cmp.Date.ToString("F"),
                            Uid = cmp.Date.ToString("MM/dd/yyyy HH:mm:ss")
                        };
                        // Hovering over a date in the right dropdown marks the matching list row
                        // through R_Mm.
                        labelDate.MouseMove += R_MouseMove;
                        DateEnv.Items.Add(labelDate);
                    }));
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    EstimateIDEnv.Text = env.EstimateID;
                    OwnerEnv.Text = env.FirstName + " " + env.LastName;
                    PhoneEnv.Text = env.Phone;
                    EmailEnv.Text = env.Email;
                    ClaimEnv.Text = env.Claim;
                    TotalEnv.Text = env.Total.ToString("F2");
                    DedBetEnv.Text = env.Deductible.ToString("F2") + " / " + env.Betterment.ToString("F2");
                }));
                foreach (var det in env.Details)
                {
                    var caseEst = new CompareEstLine(det);
                    cmpestlineEnv1.Add(caseEst.LaborType.Text);
                    totalEnv += Convert.ToDouble(caseEst.Price.Text);
                    TotalHrsEnv += Convert.ToDouble(caseEst.Hours.Text);
                    cmpestlineEnv = cmpestlineEnv1.Distinct().ToList();
                    DetailsEnv.Children.Add(caseEst);
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DateEnv.SelectedIndex = 0;
                    // If r differs from leftRow, the left dropdown's selection changes twice, and
                    // each change runs Date_SelectionChanged.
                    Date.SelectedIndex = r;
                    Date.SelectedIndex = EstimatesListWindow.leftRow;
                }));
            }
            est = ems;
            est1 = env;

            // "All" is added at the front of the distinct type lists, so it becomes the first
            // combo item that means "no filter".
            cmpestlineEms.Insert(0, "All");
            cmpestlineEnv.Insert(0, "All");
            foreach (var item in cmpestlineEms)
            {
                Label label = new Label()
                {
                    Content = item,
                    Foreground = Brushes.White
                };
                cmpEstLab.Add(label);
            }
            foreach (var item in cmpestlineEnv)
            {
                Label label = new Label()
                {
                    Content = item,
                    Foreground = Brushes.White
                };
                cmpEnvLab.Add(label);
            }
            // Here ItemsSource is bound once. Date12 clears and rebinds it later.
            LaborCmb.ItemsSource = cmpEstLab;
            LaborCmbEnv.ItemsSource = cmpEnvLab;
            totalPrice.Content = totalEms.ToString();
            totalHrsEms.Content = TotalHrsEms.ToString();
            totalHrsEnv.Content = TotalHrsEnv.ToString();
            totalPriceEnv.Content = totalEnv.ToString();
        }

        /// <summary>
        /// Hover handler for the left date labels. It passes the label's Uid text to L_Mm.
        /// Exceptions raised before L_Mm starts are swallowed; L_Mm is not awaited.
        /// </summary>
        private async void L_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (sender is Label)
                {
                    Label labelDate = (Label)sender;
                    if (labelDate.Uid != null)
                    {
                        L_Mm(labelDate.Uid.ToString());
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Counts the rows in elw.List whose CurrentColor equals color1 or color2, and records the
        /// index of the last such row. The index counts every child, so it can be used directly
        /// with List.Children. For example, colors [#FF737373, #7B8652, #FF737373] with either
        /// color #7B8652 give cnt 1 and elr_inx 1.
        /// </summary>
        private RowColor Cnt_color(EstimatesListWindow elw, string color1, string color2)
        {
            RowColor rwc = new RowColor();
            int index = 0;
            foreach (var child in elw.List.Children)
            {
                if (child is EstimateListRow)
                {
                    EstimateListRow elr = (EstimateListRow)child;
                    // Both colors are counted together, so a row marked by either side counts
                    // once.
                    if (elr.CurrentColor == color1 || elr.CurrentColor == color2)
                    {
                        rwc.cnt++;
                        rwc.elr_inx = index;
                    }
                }
                index++;
            }
            return rwc;
        }

        /// <summary>
        /// Marks with #7B8652 the rows of every open EstimatesListWindow whose Date label text
        /// equals data, and resets the other rows to #FF737373. Rows currently carrying #99A07F,
        /// the color R_Mm uses, are skipped in both branches, so the right side's mark survives
        /// left-side hovering.
        /// </summary>
        private async void L_Mm(string data)
        {
            foreach (Window win in Application.Current.Windows)
            {
                if (win is EstimatesListWindow)
                {
                    EstimatesListWindow elw = (EstimatesListWindow)win;
                    foreach (var child in elw.List.Children)
                    {
                        if (child is EstimateListRow)
                        {
                            EstimateListRow elr = (EstimateListRow)child;
                            // data is the Uid of the hovered date label, so a row matches only
                            // when its Date label shows exactly that "MM/dd/yyyy HH:mm:ss" text.
                            if (elr.Date.Content.ToString() == data)
                            {
                                if (elr.CurrentColor != "#99A07F")
                                {
                                    // Awaiting the dispatcher operation lets each repaint finish
                                    // before the loop moves on to the next row.
                                    await this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        elr.br_main.Background = "#7B8652".ToBrush();
                                        elr.CurrentColor = "#7B8652";
                                    }));
                                }
                            }
                            else if (elr.CurrentColor != "#99A07F")
                            {
                                // Any row that is neither matched nor carrying the right-side
                                // color goes back to #FF737373, so only one left-side mark remains
                                // while hovering.
                                await this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    elr.br_main.Background = "#FF737373".ToBrush();
                                    elr.CurrentColor = "#FF737373";
                                }));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of L_Mm for the right dropdown. Matching rows get #99A07F and the others are
        /// reset to #FF737373. Rows carrying #7B8652, the left-side color, are never touched.
        /// </summary>
        private async void R_Mm(string data)
        {
            foreach (Window win in Application.Current.Windows)
            {
                if (win is EstimatesListWindow)
                {
                    EstimatesListWindow elw = (EstimatesListWindow)win;
                    foreach (var child in elw.List.Children)
                    {
                        if (child is EstimateListRow)
                        {
                            EstimateListRow elr = (EstimateListRow)child;
                            if (elr.Date.Content.ToString() == data)
                            {
                                if (elr.CurrentColor != "#7B8652")
                                {
                                    await this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        elr.br_main.Background = "#99A07F".ToBrush();
                                        elr.CurrentColor = "#99A07F";
                                    }));
                                }
                            }
                            else if (elr.CurrentColor != "#7B8652")
                            {
                                await this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    elr.br_main.Background = "#FF737373".ToBrush();
                                    elr.CurrentColor = "#FF737373";
                                }));
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Hover handler for the right date labels. It passes the label's Uid text to R_Mm, and the
        /// catch covers only the code before that call.
        /// </summary>
        private async void R_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (sender is Label)
                {
                    Label labelDate = (Label)sender;
                    if (labelDate.Uid != null)
                    {
                        R_Mm(labelDate.Uid.ToString());
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes the window without resetting row colors in the estimate list.
        /// </summary>
        private void CloseEvent()
        {
            this.Close();
        }


        /// <summary>
        /// Resets every estimate-list row to #FF737373 before closing, so no mark from this window
        /// is left behind.
        /// </summary>
        public void MClose()
        {
            SetDefaultBackColor();
            Close();
        }

        /// <summary>
        /// Title-bar buttons are Grids whose Tag selects the action: 1 closes through MClose, 2
        /// toggles maximized, and 3 toggles minimized. A Tag that doesn't parse leaves choice at 0,
        /// so nothing happens. A null Tag throws in ToString, and the empty catch absorbs it.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int choice = 0;
                if (sender is Grid)
                {
                    int.TryParse((sender as Grid).Tag.ToString(), out choice);
                }
                switch (choice)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        if (WindowState == WindowState.Maximized)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (WindowState == WindowState.Minimized)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            WindowState = WindowState.Minimized;
                        }
                        break;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Title-bar handler. A left double-click toggles between normal and maximized, and every
        /// left press then starts a window drag.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                // 2 clicks
                if (WindowState == WindowState.Normal)
                    WindowState = WindowState.Maximized;
                else
                    WindowState = WindowState.Normal;
            }

            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Selects a line in both panels at once. Grids whose Uid (db_reference) equals the clicked
        /// grid's Uid are passed to ControlHelper.GridSelectOpacity. The other grids are passed
        /// only when their Tag is not "0".
        /// </summary>
        private void GrSel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid)
            {
                Grid gd = (Grid)sender;
                // The right panel is checked first, then the left, so a line present on both sides
                // is handled in each.
                foreach (var child in DetailsEnv.Children)
                {
                    if (child is Grid)
                    {
                        Grid gdChd = (Grid)child;
                        if (gdChd.Uid == gd.Uid)
                        {
                            ControlHelper.GridSelectOpacity(gdChd);
                        }
                        else
                        {
                            if (gdChd.Tag.ToString() != "0")
                                ControlHelper.GridSelectOpacity(gdChd);
                        }
                    }
                }
                foreach (var child in Details.Children)
                {
                    if (child is Grid)
                    {
                        Grid gdChd = (Grid)child;
                        if (gdChd.Uid == gd.Uid)
                        {
                            ControlHelper.GridSelectOpacity(gdChd);
                        }
                        else
                        {
                            if (gdChd.Tag.ToString() != "0")
                                ControlHelper.GridSelectOpacity(gdChd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Left dropdown handler. It finds the cmpEst entry whose full date text ("F") equals the
        /// selected label's Tag and makes it est. When several entries match, the last one wins,
        /// and no match keeps the current est. It then queues Date12 to rebuild both sides.
        /// </summary>
        private void Date_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SetLoader(1) and SetLoader(0) only queue their UI changes. Because Date12 is queued
            // in between, the dispatcher runs them in the order: show loader, rebuild, clear
            // loader.
            SetLoader(1);
            if (est != null & est1 != null)
            {
                foreach (var cmp in EstimatesListWindow.cmpEst)
                {
                    if (Date.SelectedItem is Label)
                    {
                        Label labelDate = (Label)Date.SelectedItem;
                        if (labelDate.Tag != null)
                        {
                            if (cmp.Date.ToString("F") == labelDate.Tag.ToString())
                            {
                                est = cmp;
                            }
                        }
                    }
                }
                // These lines go into Details directly. Date12 clears Details when it runs, so the
                // rebuilt panel shows only what Date12 adds.
                foreach (var det in est.Details)
                {
                    var caseEst = new CompareEstLine(det);
                    cmpestlineEms1.Add(caseEst.LaborType.Text);
                    totalEms += Convert.ToDouble(caseEst.Price.Text);
                    cmpestlineEms = cmpestlineEms1.Distinct().ToList();
                    Details.Children.Add(caseEst);
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Date12(est, est1);
                }));
                SetLoader(0);
            }
        }

        /// <summary>
        /// Right dropdown handler. It finds the cmpEst entry whose "F" date text equals the
        /// selected label's Tag and makes it est1. Date12 then runs synchronously, before the
        /// loader actions queued by SetLoader run.
        /// </summary>
        private void DateEnv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetLoader(1);
            if (est != null & est1 != null)
            {
                foreach (var cmp in EstimatesListWindow.cmpEst)
                {
                    if (DateEnv.SelectedItem is Label)
                    {
                        Label labelDate = (Label)DateEnv.SelectedItem;
                        if (labelDate.Tag != null)
                        {
                            if (cmp.Date.ToString("F") == labelDate.Tag.ToString())
                            {
                                est1 = cmp;
                            }
                        }
                    }
                }
                Date12(est, est1);
                SetLoader(0);
            }
        }

        /// <summary>
        /// Filters the left lines by the labor type selected in LaborCmb, then sums price and hours
        /// of the visible lines only. "All" shows every line. With no selection or a non-Label
        /// item, visibility stays unchanged. For example, lines Body 100/1.5 and Paint 50/0.5
        /// filtered to "Body" show 100 and 1.5.
        /// </summary>
        private void LaborCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            double ttlPrice = 0;
            double ttlHours = 0;
            // Only CompareEstLine controls inside Grid wrappers are considered, so lines added
            // directly to the panel are neither filtered nor counted.
            foreach (var child1 in Details.Children)
            {
                if (child1 is Grid)
                {
                    foreach (var child in ((Grid)child1).Children)
                    {
                        if (child is CompareEstLine)
                        {
                            CompareEstLine caseEstLine = (CompareEstLine)child;
                            if (LaborCmb.SelectedItem != null)
                            {
                                if (LaborCmb.SelectedItem is Label)
                                {
                                    Label label = (Label)LaborCmb.SelectedItem;
                                    if (label.Content.ToString() != "All")
                                    {
                                        if (caseEstLine.LaborType.Text.ToString() == label.Content.ToString())
                                        {
                                            caseEstLine.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            // Visibility is set on the CompareEstLine, not on its
                                            // Grid wrapper.
                                            caseEstLine.Visibility = Visibility.Collapsed;
                                        }
                                    }
                                    else
                                    {
                                        caseEstLine.Visibility = Visibility.Visible;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Second pass: it reads back the visibility set above, so the totals match what is
            // shown.
            foreach (var child1 in Details.Children)
            {
                if (child1 is Grid)
                {
                    foreach (var child in ((Grid)child1).Children)
                    {
                        if (child is CompareEstLine)
                        {
                            CompareEstLine caseEstLine = (CompareEstLine)child;
                            if (caseEstLine.Visibility == Visibility.Visible)
                            {
                                // As in Date12, the totals are parsed from the displayed text, and
                                // non-numeric text throws.
                                ttlPrice += Convert.ToDouble(caseEstLine.Price.Text);
                                ttlHours += Convert.ToDouble(caseEstLine.Hours.Text);
                            }
                        }
                    }
                }
            }
            totalPrice.Content = ttlPrice.ToString();
            totalHrsEms.Content = ttlHours.ToString();
        }

        /// <summary>
        /// Right-side twin of LaborCmb_SelectionChanged. It filters DetailsEnv by the type selected
        /// in LaborCmbEnv and writes the visible sums to the right footer totals.
        /// </summary>
        private void LaborCmbEnv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            double ttlPriceEnv = 0;
            double ttlHoursEnv = 0;
            foreach (var child1 in DetailsEnv.Children)
            {
                if (child1 is Grid)
                {
                    foreach (var child in ((Grid)child1).Children)
                    {
                        if (child is CompareEstLine)
                        {
                            CompareEstLine caseEstLine = (CompareEstLine)child;
                            if (LaborCmbEnv.SelectedItem != null)
                            {
                                if (LaborCmbEnv.SelectedItem is Label)
                                {
                                    Label label = (Label)LaborCmbEnv.SelectedItem;
                                    if (label.Content.ToString() != "All")
                                    {
                                        if (caseEstLine.LaborType.Text.ToString() == label.Content.ToString())
                                        {
                                            caseEstLine.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            caseEstLine.Visibility = Visibility.Collapsed;
                                        }
                                    }
                                    else
                                    {
                                        caseEstLine.Visibility = Visibility.Visible;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (var child1 in DetailsEnv.Children)
            {
                if (child1 is Grid)
                {
                    foreach (var child in ((Grid)child1).Children)
                    {
                        if (child is CompareEstLine)
                        {
                            CompareEstLine caseEstLine = (CompareEstLine)child;
                            if (caseEstLine.Visibility == Visibility.Visible)
                            {
                                ttlPriceEnv += Convert.ToDouble(caseEstLine.Price.Text);
                                ttlHoursEnv += Convert.ToDouble(caseEstLine.Hours.Text);
                            }
                        }
                    }
                }
            }
            totalPriceEnv.Content = ttlPriceEnv.ToString();
            totalHrsEnv.Content = ttlHoursEnv.ToString();
        }

        /// <summary>
        /// Sets every row of every open EstimatesListWindow back to #FF737373. Exceptions while
        /// walking the windows are swallowed.
        /// </summary>
        private void SetDefaultBackColor()
        {
            try
            {
                foreach (Window win in Application.Current.Windows)
                {
                    if (win is EstimatesListWindow)
                    {
                        EstimatesListWindow estListWind = (EstimatesListWindow)win;
                        foreach (var child in estListWind.List.Children)
                        {
                            if (child is EstimateListRow)
                            {
                                EstimateListRow elr = (EstimateListRow)child;
                                // CurrentColor is kept in step with the brush, because L_Mm, R_Mm
                                // and Cnt_color read the string, not the brush.
                                elr.br_main.Background = "#FF737373".ToBrush();
                                elr.CurrentColor = "#FF737373";
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Passes the right estimate's envelope_id and file_name to DataReader.UploadSavedEstimates
        /// and shows a notice. Nothing happens when est1 is null or its file_name is empty.
        /// </summary>
        private void RUpload_Click(object sender, RoutedEventArgs e)
        {
            if (est1 != null)
            {
                if (!string.IsNullOrEmpty(est1.file_name))
                {
                    IxroVio.Data.DataReader.UploadSavedEstimates(est1.envelope_id, est1.file_name);
                    WMessageBox.Show("Estimate will be loaded soon", false, false, true);
                }
            }
        }

        /// <summary>
        /// Same as RUpload_Click for the left estimate est.
        /// </summary>
        private void LUpload_Click(object sender, RoutedEventArgs e)
        {
            if (est != null)
            {
                if (!string.IsNullOrEmpty(est.file_name))
                {
                    IxroVio.Data.DataReader.UploadSavedEstimates(est.envelope_id, est.file_name);
                    WMessageBox.Show("Estimate will be loaded soon", false, false, true);
                }
            }
        }

        /// <summary>
        /// Before the right dropdown opens, if exactly one list row carries either mark color, that
        /// row is repainted #7B8652. R_Mm skips rows with that color, so the row stays marked while
        /// the user hovers over right-side dates.
        /// </summary>
        private void DateEnv_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            foreach (Window win in Application.Current.Windows)
            {
                if (win is EstimatesListWindow)
                {
                    EstimatesListWindow elw = (EstimatesListWindow)win;
                    // The argument order doesn't matter here, because Cnt_color counts both colors
                    // together.
                    RowColor rwc = Cnt_color(elw, "#99A07F", "#7B8652");
                    if (rwc.cnt == 1)
                    {
                        // The repaint is queued. The row is looked up again by index, and the type
                        // is checked before the cast in case the list changed meanwhile.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (elw.List.Children[rwc.elr_inx] is EstimateListRow)
                            {
                                var elr = (EstimateListRow)elw.List.Children[rwc.elr_inx];
                                elr.br_main.Background = "#7B8652".ToBrush();
                                elr.CurrentColor = "#7B8652";
                            }
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Before the left dropdown opens, a single marked row is repainted #99A07F. L_Mm skips
        /// that color, so the row survives left-side hovering.
        /// </summary>
        private void Date_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            foreach (Window win in Application.Current.Windows)
            {
                if (win is EstimatesListWindow)
                {
                    EstimatesListWindow elw = (EstimatesListWindow)win;
                    RowColor rwc = Cnt_color(elw, "#7B8652", "#99A07F");
                    // With zero or several marked rows, nothing is repainted.
                    if (rwc.cnt == 1)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (elw.List.Children[rwc.elr_inx] is EstimateListRow)
                            {
                                var elr = (EstimateListRow)elw.List.Children[rwc.elr_inx];
                                elr.br_main.Background = "#99A07F".ToBrush();
                                elr.CurrentColor = "#99A07F";
                            }
                        }));
                    }
                }
            }
        }
    }
}
