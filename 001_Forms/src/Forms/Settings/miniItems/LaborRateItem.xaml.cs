/*
 * Shows one labor rate: the description in a label, the rate in an editable box, and the code in a
 * public field for the caller.
 */
using IxroVio.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Settings.miniItems
{
    public partial class LaborRateItem : UserControl
    {
        public string code = "";
        public LaborRateItem(string lab, string desc, double rate)
        {
            InitializeComponent();
            LAB.Content = desc;
            code = lab;
            // A zero rate leaves the box empty; otherwise two decimals are shown, so 12.5 appears
            // as 12.50.
            if(rate != 0)
            {
                RATE.Text = rate.ToString("F2");
            }
        }

        public double GetRate()
        {
            double rate = 0;
            // Empty or unparseable text returns 0.
            Double.TryParse(RATE.Text, out rate);
            return rate;
        }

        private void RATE_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit tells the enclosing LaborRatesParam, if GetParrentObj finds one, to make
            // its button green.
            var pr = ControlHelper.GetParrentObj(this, "LaborRatesParam");
            if(pr != null)
            {
                ((LaborRatesParam)pr).SetGreenButton();
            }
        }
    }
}
