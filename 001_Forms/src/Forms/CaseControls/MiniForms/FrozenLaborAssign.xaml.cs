/*
 * A case-level dialog where the user picks which labor type codes are stored in the case parameter
 * "labor_frozen_assign", with its own header controls for close, maximize, minimize and dragging.
 * The env_id constructor reads the stored semicolon-separated codes and builds one checkbox per
 * labor type. Send joins the checked codes, then writes or deletes the parameter first through
 * DataReader and then in the DefaultData instance, raises FrozenAssign and closes. The isLoaded
 * flag keeps the select-all handlers inert until a constructor finishes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Helpers;
using IxroVio.EvenManager;
using IxroVio.Data;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for FrozenLaborAssign.xaml
    /// </summary>
    public partial class FrozenLaborAssign : Window
    {
        /// <summary>
        /// Case id used for every read and write of the parameter; the parameterless constructor
        /// leaves it at 0.
        /// </summary>
        long Env_id = 0;
        bool isLoaded = false;
        /// <summary>
        /// Loads no checkboxes, so Send from this instance finds nothing checked.
        /// </summary>
        public FrozenLaborAssign()
        {
            InitializeComponent();
            isLoaded = true;
        }
        public FrozenLaborAssign(long env_id)
        {
            InitializeComponent();
            Env_id = env_id;
            string val = "";
            DefaultData.Instance.GetCaseParam(env_id, "labor_frozen_assign", out val);
            // Example: stored "A;B;" splits into "A", "B" and "", so only boxes for A and B start
            // checked.
            LoadLabors(val);
            isLoaded = true;
        }
        private void CloseEvent()
        {
            Close();
        }
        public void MClose()
        {
            Close();
        }
        /// <summary>
        /// this is event on the clicks on the border of the form and windows header line
        /// 1: close
        /// 2: maximize
        /// 3: minimize
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int btnType = 0;
                // The clicked Grid's Tag carries the button code; any other sender or a
                // non-numeric Tag leaves 0, which matches no case, and the empty catch swallows
                // errors such as a null Tag.
                if (sender is System.Windows.Controls.Grid item && int.TryParse(item.Tag.ToString(), out int index))
                {
                       btnType = index;
                }

                switch (btnType)
                {
                    case 1: //close
                        MClose();
                        break;
                    case 2: //full screen
                        if (WindowState == WindowState.Maximized)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else {
                            WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3: //minimize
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

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {

            if (e.ChangedButton == MouseButton.Left)
            {

                // A left double-click toggles between maximized and normal.
                if (e.ClickCount == 2)
                {
                    if (WindowState == WindowState.Normal)
                    {
                        WindowState = WindowState.Maximized;
                    }
                    else {
                        WindowState = WindowState.Normal;
                    }
                  
                }
            }

            // Every left press, including the one completing a double-click, starts a window drag.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }

        }

        private void LoadLabors(string vals = "") {
            TypesCheckboxes.Children.Clear();
            var cvals = vals.Split(';');
            foreach (var item in DefaultData.Instance.LaborTypes)
            {
                // Labor types without a code get no checkbox, since the code is what gets saved.
                if (string.IsNullOrEmpty(item.code)) continue;
                // Starts checked only when every split entry is empty, as for an unset "" value,
                // so an unset parameter shows all types selected.
                CheckBox checkBox = new CheckBox()
                {
                    Foreground = "#FFF".ToBrushColor(),
                    Tag = item.code,
                    Style = (Style)FindResource("NCheckBox"),
                    Content = item.description,
                    IsChecked = cvals.All(string.IsNullOrEmpty),
                    BorderBrush = "#3030FF".ToBrushColor()
                };

                //select just in the rent list or all of the list if not selected
                if (cvals.Contains(item.code))
                {
                    // The match against stored entries is exact and case-sensitive.
                    checkBox.IsChecked = true;
                }

                TypesCheckboxes.Children.Add(checkBox);
            }

        }

        private async void Send_Click(object sender, RoutedEventArgs e)
        {
            string vals = "";


            // Hidden before the awaited saves so the dialog disappears while they run.
            Hide();


            foreach (var item in TypesCheckboxes.Children)
            {
                // A null IsChecked (indeterminate box) counts as not selected.
                if (item is CheckBox ch && ch.IsChecked != null)
                {
                    if (ch.IsChecked.Value == true)
                    {
                        string lc = ControlHelper.GetStringTag(ch);
                        if (!string.IsNullOrEmpty(lc))
                        {
                            // Example: checked tags "ab " and "C" build "AB;C;", with a trailing
                            // separator after each code.
                            vals += lc.ToUpper().Trim() + ";";
                        }
                    }
                }
            }
            // With nothing selected the parameter is removed rather than stored as an empty
            // string.
            if (string.IsNullOrEmpty(vals))
            {
                // The awaited DataReader call runs before the DefaultData update.
                await DataReader.DeleteCaseParam(Env_id, "labor_frozen_assign");
                DefaultData.Instance.DeleteCaseParam(Env_id, "labor_frozen_assign");
            }
            else
            {
                await DataReader.SetCaseParam(Env_id, "labor_frozen_assign", vals);
                DefaultData.Instance.SetCaseParam(Env_id, "labor_frozen_assign", vals);
            }
            // Raised only after both stores hold the new value, carrying the case id.
            WFEventManager.Event(this,Events.FrozenAssign,Env_id);
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           
        }








        private void AllCheck_Checked(object sender, RoutedEventArgs e)
        {
            if (!isLoaded) return;
            SetAllCheck(true);
        }

        private void AllCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!isLoaded) return;
            SetAllCheck(false);
        }

        /// <summary>
        /// Sets every checkbox in the panel, overriding any individual choices.
        /// </summary>
        private void SetAllCheck(bool v)
        {
            foreach (var item in TypesCheckboxes.Children)
            {
                if (item is CheckBox ch)
                {
                    ch.IsChecked = v;
                }
            }
        }

        
    }
}
