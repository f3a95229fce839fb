/*
 * Lists the cached estimate-line rule templates and lets the user add new ones. LoadTpls adds one
 * striped EstRuleTplLine row per template in DefaultData.Instance.EstLineRuleTpls, in cache order.
 * The add button opens AddEstLineRuleTpl with no arguments. It appends that dialog's rule only if
 * the dialog produced one with a positive id. The window also clears the Filter box on request and
 * handles its own close, maximize, minimize and drag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.Data.EstimateRules;
using IxroVio.ViewModels;

namespace IxroVio.Forms.CaseControls.EstLineRuleForms
{
    /// <summary>
    /// Interaction logic for EstLineRuleTpls.xaml
    /// </summary>
    public partial class EstLineRuleTpls : Window
    {
      

        public EstLineRuleTpls()
        {
            InitializeComponent();
            LoadTpls();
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
        /// Tag 1 closes, 2 toggles maximized, 3 toggles minimized; a non-Grid sender or bad Tag
        /// leaves Key at 0.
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
        /// Double-click toggles maximize; any left press drags the window.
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

        private void TextBlock_DataContextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Appends without clearing TriggersList, so a second call would list every template twice.
        /// Exceptions are swallowed, which can leave the list partly filled.
        /// </summary>
        public void LoadTpls()
        {
            try
            {
                foreach (var item in DefaultData.Instance.EstLineRuleTpls)
                {
                    string color = "#979797";
                    // The first row, at count 0, gets #7F7F7F; rows then alternate with #979797.
                    if (TriggersList.Children.Count % 2 == 0)
                    {
                        color = "#7F7F7F";
                    }
                    EstRuleTplLine b = new EstRuleTplLine(item);
                    b.mBorder.Background = color.ToBrushColor();

                    TriggersList.Children.Add(b);
                }
            }
            catch { }

        }

        /// <summary>
        /// Clicking crst empties the Filter box.
        /// </summary>
        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Filter.Text = "";
        }

        /// <summary>
        /// The parameterless dialog starts a new template. g.rule stays null if the dialog closes
        /// without saving, because only Save creates it.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            AddEstLineRuleTpl g = new AddEstLineRuleTpl();
            g.ShowDialog();
            var rule = g.rule;

            if (rule != null)
            {
                // Only a template whose save returned a positive id gets a row; the stripe color
                // continues from the current row count.
                if (rule.id > 0)
                {
                    string color = "#979797";
                    if (TriggersList.Children.Count % 2 == 0)
                    {
                        color = "#7F7F7F";
                    }
                    EstRuleTplLine b = new EstRuleTplLine(rule);
                    b.mBorder.Background = color.ToBrushColor();

                    TriggersList.Children.Add(b);
                }
            }

        }
    }
}
