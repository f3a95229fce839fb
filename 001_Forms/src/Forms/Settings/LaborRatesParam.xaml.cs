/*
 * Lets the user edit labor rates per insurer. The constructor fills InsList with one label per
 * insurer from DefaultData, and each selection redraws the Rates panel with one LaborRateItem row
 * per labor type in DefaultData. LoadData fills those rows with the rates saved for that insurer
 * in SessionInfo's laborRateSetting. The save button reads every row back into a
 * LaborRateSettingItem and passes it to SaveItem. Title-bar grids close, maximize or minimize the
 * window according to their Tag.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Settings.miniItems;
using IxroVio.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Settings
{
    /// <summary>
    /// Логика взаимодействия для LaborRatesParam.xaml
    /// </summary>
    public partial class LaborRatesParam : Window
    {
        /// <summary>
        /// Stays false until LoadIns has filled the list and drawn the first insurer, so the
        /// SelectionChanged raised when LoadIns sets SelectedIndex does not load the rates a second
        /// time.
        /// </summary>
        bool isLoaded;
        public LaborRatesParam()
        {
            InitializeComponent();

            LoadIns();
        }
        private void CloseEvent()
        {
            this.Close();
        }
        public void MClose()
        {
            this.Close();
        }
        private void Ellipse_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                int t = 0;
                // Only a Grid sender with a numeric Tag picks a case: 1 closes, 2 toggles
                // Maximized and Normal, 3 toggles Minimized and Normal, and anything else does
                // nothing; a Grid with no Tag throws into the empty catch.
                if (sender is Grid) { int.TryParse(((Grid)sender).Tag.ToString(), out t); }
                switch (t)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        if (this.WindowState == WindowState.Maximized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (this.WindowState == WindowState.Minimized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Minimized;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch { }
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    this.DragMove();
                    break;
                default:
                    break;
            }
        }

        void LoadIns()
        {
            InsList.Items.Clear();
            foreach (var i in DefaultData.Instance.Insurances)
            {
                InsList.Items.Add(new Label()
                {
                    Content = i.name,
                    Tag = i.id,
                    Foreground = "#FFF".ToBrushColor()
                });
            }
            if (InsList.Items.Count > 0)
                InsList.SelectedIndex = 0;
            // With no insurers the rows are still drawn, using insurer id 0.
            LoadData(InsList.Items.Count > 0 ? InsList.SelectedItem.GetIntTag() : 0);
            isLoaded = true;
        }

        public void LoadData(int ins)
        {
            Dictionary<string, double> rates = new Dictionary<string, double>();
            Rates.Children.Clear();
            try
            {
                LaborRateSettingItem tlist;
                // Rates are keyed by labor type code; a code listed twice in the saved item makes
                // Add throw, which ends the copy with the codes read so far.
                if (SessionInfo.Instance.laborRateSetting.GetLaborRateItem(ins, out tlist))
                {
                    foreach (var ii in tlist.List)
                    {
                        rates.Add(ii.LaborType, ii.LaborRate);
                    }
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
            foreach (var lt in DefaultData.Instance.LaborTypes)
            {
                // Every labor type gets a row, and codes without a saved rate show 0, so a saved
                // rate B=45 with types A and B gives rows A=0 and B=45.
                LaborRateItem rs = new LaborRateItem(lt.code, lt.description, rates.ContainsKey(lt.code) ? rates[lt.code] : 0);
                Rates.Children.Add(rs);
            }
        }

        private void InsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isLoaded) return;
            var ins = InsList.SelectedItem.GetIntTag();
            LoadData(ins);
        }
        /// <summary>
        /// Re-enables the save button, which Button_Click disables on each save.
        /// </summary>
        public void SetGreenButton()
        {
            SaveButton.IsEnabled = true;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SaveButton.IsEnabled = false;
            // The saved item takes the insurer selected at this moment and one rate per
            // LaborRateItem row, in panel order; other children of Rates are skipped.
            LaborRateSettingItem tt = new LaborRateSettingItem
            {
                ins_id = InsList.SelectedItem.GetIntTag(),
            };
            foreach (var row in Rates.Children)
            {
                if (row is LaborRateItem)
                {
                    LaborRateItem item = (LaborRateItem)row;
                    tt.List.Add(new LaborRateSettingItemRate
                    {
                        LaborRate = item.GetRate(),
                        LaborType = item.code
                    });
                }
            }
            SessionInfo.Instance.laborRateSetting.SaveItem(tt);
        }
    }
}
