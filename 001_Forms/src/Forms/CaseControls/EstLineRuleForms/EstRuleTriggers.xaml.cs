/*
 * A window that lists each rule in DefaultData.Instance.EstLineRules as an EstRuleLine row with
 * alternating gray stripes and lets the user add rules through AddEstLineRule. Save copies the
 * rules of the checked rows into rule_list and closes the window, so a caller reads rule_list
 * after the window returns. If the window is closed any other way, the list stays empty. With
 * JustList the Save button is hidden. The window then only shows, edits and deletes rules.
 */
using IxroVio.Data;
using IxroVio.Data.EstimateRules;
using IxroVio.EvenManager;
using IxroVio.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.EstLineRuleForms
{
    /// <summary>
    /// Логика взаимодействия для EstRuleTriggers.xaml
    /// </summary>
    public partial class EstRuleTriggers : Window
    {
        public List<EstLineRule> rule_list = new List<EstLineRule>();

        public EstRuleTriggers( bool JustList = false)
        {
            InitializeComponent();
            // Bindings in the window resolve against the shared LanguageVM instance.
            this.DataContext = LanguageVM.INS;
            LoadTriggers();
            if(JustList)
                SaveBtn.Visibility = System.Windows.Visibility.Collapsed;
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
            try
            {

                int s = 0;
                if (sender is Grid)
                {
                    // The grid's Tag picks the action: 1 closes, 2 toggles maximized and 3 toggles
                    // minimized. A non-numeric tag yields 0, which does nothing. A null Tag
                    // throws, and the catch below swallows it.
                    int.TryParse(((Grid)sender).Tag.ToString(), out int d);
                    s = d;
                }

                switch (s)
                {
                    case 1:   //CLOSE APP 
                        MClose();
                        break;
                    case 2:   //Maximize

                        if (this.WindowState == System.Windows.WindowState.Maximized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Maximized;
                        }

                        break;
                    case 3://Minimize

                        if (this.WindowState == System.Windows.WindowState.Minimized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Minimized;
                        }
                        break;
                }
            }
            catch { }
        }


        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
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
            }
            // DragMove runs on every left press, including the double-click that has just toggled
            // the window state.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();

        }

        public void LoadTriggers()
        {
            try
            {
                foreach (var prs in Data.DefaultData.Instance.EstLineRules)
                {
                    string color = "#979797";
                    // The stripe follows the current child count: the first row (count 0) gets
                    // #7F7F7F, the second #979797, and so on. The color is also kept in mcolor so
                    // the row can restore it when unchecked.
                    if (TriggersList.Children.Count % 2 == 0)
                        color = "#7F7F7F";
                    var pr = new EstRuleLine(prs);
                    pr.mcolor = color;
                    pr.mBorder.Background = color.ToBrushColor();
                    TriggersList.Children.Add(pr);
                }
            }
            catch { }
        }

        private void TextBlock_DataContextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {

        }

        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Filter.Text = "";
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            var add = new AddEstLineRule();
            add.ShowDialog();
            var rule = add.rule;
            // Only a rule that comes back with a positive id is appended, and it is striped by the
            // current child count like the loaded rows.
            if (rule != null && rule.id > 0)
            {
                string color = "#979797";
                if (TriggersList.Children.Count % 2 == 0)
                    color = "#7F7F7F";
                var pr = new EstRuleLine(rule);
                pr.mcolor = color;
                pr.mBorder.Background = color.ToBrushColor();
                TriggersList.Children.Add(pr);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Checked rules are collected in display order; children of other types are ignored.
            foreach (var ch in TriggersList.Children)
            {
                if (ch is EstRuleLine && ((EstRuleLine)ch).IsChecked )
                {
                    rule_list.Add( ((EstRuleLine)ch).rule );
                }
            }
            Close();
        }
    }
}
