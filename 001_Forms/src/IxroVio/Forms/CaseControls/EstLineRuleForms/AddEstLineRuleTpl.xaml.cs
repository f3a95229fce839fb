/*
 * Edits one estimate-line rule template in a WPF dialog. It starts empty, from a detail line, or
 * from an existing template. SetComboFilters fills the operation and labor combos from DefaultData
 * and preselects the entry matching detail or rule, so those fields must be set before it runs.
 * SetLines and the trigger picker fill RList with EstRuleLine rows. Save copies the inputs back
 * into rule, creating one if none exists, and joins the row ids into a comma list. It then stores
 * the template through DataReader and adds it to DefaultData, and callers read rule after the
 * dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.Data.EstimateRules;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using IxroVio.ViewModels;
using Newtonsoft.Json;

namespace IxroVio.Forms.CaseControls.EstLineRuleForms
{
    /// <summary>
    /// Interaction logic for AddEstLineRuleTpl.xaml
    /// </summary>
    public partial class AddEstLineRuleTpl : Window
    {
        /// <summary>
        /// Null until a template is passed in or Save creates one; the template list window reads
        /// it after ShowDialog returns and checks its id.
        /// </summary>
        public EstLineRuleTpl rule;
        public DetailItem detail;

        public List<EstLineRule> trules = new List<EstLineRule>();
        public List<DetailItem> details = new List<DetailItem>();
        /// <summary>
        /// Starts an empty template: with detail and rule both null, SetComboFilters preselects
        /// nothing, and no DataContext is set here.
        /// </summary>
        public AddEstLineRuleTpl()
        {
            InitializeComponent();
            SetComboFilters();
        }

        /// <summary>
        /// Prefills from a detail line; "F2" gives two decimals, so a price of 12.5 shows as
        /// "12.50". rule stays null, so there are no trigger rows to load.
        /// </summary>
        public AddEstLineRuleTpl(DetailItem _detail, List<DetailItem> _details)
        {
            InitializeComponent();
            DataContext = LanguageVM.INS;

            detail = _detail;
            details = _details;

            Desc.Text = detail.line_description;

            Price.Text= detail.act_price.ToString("F2");
            Hours.Text= detail.mod_db_hours.ToString("F2");
            Qty.Text=  detail.qty.ToString();
            PartType.Text= detail.part_type;
            Taxle.IsChecked = detail.part_tax;

            // Called after detail is assigned so the matching labor and operation entries get
            // selected.
            SetComboFilters();

        }

        /// <summary>
        /// Edits an existing template; any tax above 0 shows as checked, matching the 1 or 0 that
        /// Save writes.
        /// </summary>
        public AddEstLineRuleTpl(EstLineRuleTpl _rule)
        {
            InitializeComponent();
            DataContext = LanguageVM.INS;

            rule = _rule;

            Desc.Text = rule.desc;

            Price.Text = rule.price.ToString("F2");
            Hours.Text = rule.hours.ToString("F2");
            Qty.Text = rule.qty.ToString();
            PartType.Text = rule.part_type;
            Taxle.IsChecked = rule.tax>0;

            SetComboFilters();

            // Needs rule already assigned, because it parses the template's trigger lists.
            SetLines();
        }

        #region MOVE COMMANDS

        private void CloseEvent()
        {
            Close();
        }


        public void MClose()
        {
            Close();
        }

        /// <summary>
        /// The clicked Grid's Tag picks the action: 1 closes, 2 toggles maximized, 3 toggles
        /// minimized. A non-Grid sender or an unparsable tag leaves Key at 0, so nothing happens.
        /// Exceptions, such as a null Tag, are swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int Key = 0;
                if (sender is Grid)
                {
                    int.TryParse((((Grid)sender).Tag.ToString()), out Key);
                }
                switch (Key)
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
            catch { }
        }

        /// <summary>
        /// A left double-click toggles between maximized and normal; every left press then starts
        /// DragMove.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }
            }
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        #endregion



        /// <summary>
        /// Each combo gets an "All" entry tagged with an empty string, then one Label per type
        /// tagged with its code. If several items match, the last one stays selected. Any exception
        /// is swallowed, which can leave a combo partly filled.
        /// </summary>
        private void SetComboFilters()
        {
            try
            {
                // Clearing first keeps a repeated call from duplicating entries.
                Oper.Items.Clear();
                Labor.Items.Clear();

                Label Lall = new Label()
                { Foreground = "#FFF".ToBrush(), Content = "All", Tag = "" };
                Labor.Items.Add(Lall);
                foreach (var item in DefaultData.Instance.LaborTypes)
                {
                    Label l = new Label()
                    { Foreground = "#FFF".ToBrush(), Content = item.description, Tag = item.code };
                    Labor.Items.Add(l);

                    if (detail != null)
                    {
                        if (detail.labor_type == item.code)
                        {
                            Labor.SelectedItem = l;
                        }
                    }
                    if (rule != null)
                    {
                        if (rule.labor_type == item.code)
                        {
                            Labor.SelectedItem = l;
                        }
                    }

                }
                Label Oall = new Label()
                { Foreground = "#FFF".ToBrush(), Content = "All", Tag = "" };
                Oper.Items.Add(Oall);
                foreach (var item in DefaultData.Instance.OperationTypes)
                {
                    Label l = new Label()
                    { Foreground = "#FFF".ToBrush(), Content = item.description, Tag = item.code };
                    Oper.Items.Add(l);
                    if (detail != null)
                    {
                        if (detail.operation_type == item.code)
                        {
                            Oper.SelectedItem = l;
                        }
                    }
                    if (rule != null)
                    {
                        if (rule.operation == item.code)
                        {
                            Oper.SelectedItem = l;
                        }
                    }
                }


                // Index 1 is chosen when the template already has AND rules, otherwise 0, which
                // Save treats as the OR mode.
                AndOrType.SelectedIndex = rule != null && rule.AND_Rules.Count > 0 ? 1 : 0;
            }
            catch (Exception)
            {
            }

        }


        private async Task<EstLineRuleTpl> Save()
        {
            if (rule == null)
            {
                rule = new EstLineRuleTpl();
            }
            rule.desc = Desc.Text.Trim();
            // Operation and labor come from the Tag values set in SetComboFilters, read through
            // ControlHelper.
            rule.operation = ControlHelper.GetStringTag(Oper.SelectedItem);
            rule.labor_type = ControlHelper.GetStringTag(Labor.SelectedItem);
            rule.part_type = PartType.Text;

            // Unparsable or empty text is stored as 0, so "abc" in Price saves a price of 0.
            rule.price = GetDouble(Price);
            rule.hours = GetDouble(Hours);
            rule.qty = GetInt(Qty);
            // ?? binds tighter than ?:, so an unchecked or indeterminate box stores 0 and a
            // checked one stores 1.
            rule.tax = Taxle.IsChecked ?? false ? 1 : 0;

            List<string> Lines = new List<string>();
            // Only EstRuleLine children count, in display order; rows with ids 4 and 9 give "4,9".
            foreach (var item in RList.Children)
            {
                if (item is EstRuleLine)
                {
                    Lines.Add((((EstRuleLine)item).rule.id).ToString());
                }
            }

            // OR mode fills or_list and clears and_list; AND mode writes the same id list to both
            // fields.
            if (AndOrType.SelectedIndex == 0)
            {
                rule.or_list = string.Join(",", Lines);
                rule.and_list = string.Empty;
            }
            else
            {
                rule.and_list = rule.or_list = string.Join(",", Lines);
            }

            // The id returned by the store replaces rule.id before the template goes into
            // DefaultData, so the cached copy carries it.
            rule.id = await DataReader.SaveEstLineRuleTpl(rule, false);
            DefaultData.Instance.AddEstLineRuleTpl(rule, false);

            return rule;
        }
        /// <summary>
        /// TryParse leaves v at 0 on failure, so bad input reads as 0 rather than throwing.
        /// </summary>
        private int GetInt(TextBox t)
        {
            int.TryParse(t.Text, out int v);
            return v;
        }
        private double GetDouble(TextBox t)
        {
            double.TryParse(t.Text, out double v);
            return v;
        }

        /// <summary>
        /// Save is awaited before closing, so rule holds its stored id by the time ShowDialog
        /// returns to the caller.
        /// </summary>
        private async void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            await Save();
            Close();
        }


        /// <summary>
        /// Resolves the template's id lists against a copy of the cached EstLineRules. OR_Rules is
        /// checked second, so when both lists are non-empty the OR rules are the ones shown.
        /// </summary>
        private void SetLines()
        {
            List<EstLineRule> tlist = new List<EstLineRule>(DefaultData.Instance.EstLineRules);
            rule.ParseORAndList(tlist);

            List<EstLineRule> alist = new List<EstLineRule>();


            if (rule.AND_Rules.Count > 0)
            {
                alist = rule.AND_Rules;
            }
            if (rule.OR_Rules.Count > 0)
            {
                alist = rule.OR_Rules;
            }


            foreach (var item in alist)
            {
                string color = "#979797";
                // Stripes alternate by row count: the first row, at count 0, gets #7F7F7F and the
                // next gets #979797.
                if (RList.Children.Count % 2 == 0)
                {
                    color = "#7F7F7F";
                }
                EstRuleLine b = new EstRuleLine(item);
                b.mcolor = color;
                b.LineType = 2;
                b.mBorder.Background = color.ToBrushColor();

                RList.Children.Add(b);
            }
        }

        /// <summary>
        /// Opens the trigger picker modally and appends each rule in its rule_list. Striping
        /// continues from the current row count. Nothing removes a trigger already shown, so
        /// picking it again adds a second row, and its id is saved twice.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            EstRuleTriggers f = new EstRuleTriggers(false);
            f.ShowDialog();
            foreach (var item in f.rule_list)
            {
                string color = "#979797";
                if (RList.Children.Count % 2 == 0)
                {
                    color = "#7F7F7F";
                }
                EstRuleLine b = new EstRuleLine(item);
                b.mcolor = color;
                b.LineType = 2;
                b.mBorder.Background = color.ToBrushColor();

                RList.Children.Add(b);
            }
        }
    }

}
