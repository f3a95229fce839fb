/*
 * Shows a detail line's description with four checkboxes, one per role: Bodytech, Estimator,
 * Painter and Manager. Each checkbox's initial state is read from one binary digit of the detail's
 * parts_notyfy value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IxroVio.Data;
using IxroVio.Forms.Auth;
using IxroVio.Forms.Controls;

namespace IxroVio.Forms.CaseControls
{
    public partial class PartsNotifyItem : UserControl
    {
        public DetailItem det;
        public PartsNotifyItem(DetailItem d)
        {
            InitializeComponent();
            det = d;
            line_description.Content = det.line_description;
            // The value becomes a base-2 string left-padded to four digits, with the leftmost
            // digit driving the first checkbox. For example, 5 becomes "101" and then "0101", so
            // only Estimator and Manager start checked. For longer strings, only the first four
            // digits are read.
            string parts = Convert.ToString(det.parts_notyfy, 2);
            while (parts.Length < 4)
                parts = "0" + parts;
            for (int i = 1; i < 5; i++)
            {
                EstCheckBox checkBox = new EstCheckBox();
                switch (i)
                {
                    case 1:
                        checkBox.Tag = "Bodytech";
                        break;
                    case 2:
                        checkBox.Tag = "Estimator";
                        break;
                    case 3:
                        checkBox.Tag = "Painter";
                        break;
                    case 4:
                        checkBox.Tag = "Manager";
                        break;
                }
                if (parts.Length >= i - 1)
                {
                    int k;
                    int.TryParse(parts[i - 1].ToString(), out k);
                    checkBox.IsChecked = k == 1 ? true : false;
                }
                checkBox.Width = 100;
                // The names x1 to x4 follow the order Bodytech, Estimator, Painter, Manager, and
                // the role itself is kept in Tag.
                checkBox.Name = "x" + i.ToString();

                checkBox.BorderBrush = "#FFFFFF".ToBrush();
                checks.Children.Add(checkBox);
            }
        }
    }
}
