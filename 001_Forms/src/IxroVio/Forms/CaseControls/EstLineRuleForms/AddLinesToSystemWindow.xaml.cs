/*
 * Shows one LineRuleAddTo row for each AddLineByRule passed in, and on save writes the lines to
 * the estimate of one workflow item. Save hides the window and reads each row's GetLine result on
 * the UI thread. It then calls DataReader.AddCCCEstNewLine for each line on a background thread,
 * using the item's envelope id and claim, and closes. The other button closes without saving.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.Data.EstimateRules;

namespace IxroVio.Forms.CaseControls.EstLineRuleForms
{
    /// <summary>
    /// Interaction logic for AddLinesToSystemWindow.xaml
    /// </summary>
    public partial class AddLinesToSystemWindow : Window
    {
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
        /// Tag 1 closes, 2 toggles maximized, 3 toggles minimized; any other value or failure does
        /// nothing.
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
        /// Supplies Envelope_id and claim for every line that Save writes.
        /// </summary>
        WFItem env;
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
        /// Rows follow list order; an empty list gives an empty table.
        /// </summary>
        public AddLinesToSystemWindow(List<AddLineByRule> lines, WFItem _env)
        {
            InitializeComponent();
            env = _env;
            foreach (var item in lines)
            {
                LineRuleAddTo l = new LineRuleAddTo(item);
                DTable.Children.Add(l);
            }
        }

        /// <summary>
        /// async void, so the button handler does not wait for it. Hiding first takes the window
        /// off screen while the lines are written.
        /// </summary>
        public async void Save()
        {
			this.Hide();

            List<AddLineByRule> save_lines = new List<AddLineByRule>();
            // Rows are read here, before Task.Run, because WPF controls can only be touched on the
            // UI thread.
            foreach (var item in DTable.Children)
            {
                if (item is LineRuleAddTo)
                {
                    LineRuleAddTo sline = (LineRuleAddTo)item;
                    save_lines.Add(sline.GetLine());
                }
            }

            await Task.Run(() =>
            {
                foreach (var item in save_lines)
                {
                    // With an empty or null claim every line is skipped, yet the window still
                    // closes and nothing is saved.
                    if (!string.IsNullOrEmpty(env.claim))
                    {
                        DataReader.AddCCCEstNewLine(
                        env.Envelope_id, env.claim,
                        item.description, item.operation,
                        item.qty, item.price, item.hours, item.refinish);
                    }
                }
            }
            );
            // The await resumes on the UI thread's context, so Close runs there.
            Close();
        }

        /// <summary>
        /// Cancel path: closes without saving any line.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Starts Save without awaiting it.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Save();
        }
    }
}
