/*
 * Shows one reminder as a row, and on an image click removes it both from its StackPanel and
 * through DefaultData.RemoveReminder.
 */
using IxroVio.Data;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Settings
{
    /// <summary>
    /// Логика взаимодействия для ReminderControl.xaml
    /// </summary>
    public partial class ReminderControl : UserControl
    {
        public IxroVio.Data.DataInfo.ReminderItem item;
        public ReminderControl(IxroVio.Data.DataInfo.ReminderItem _item)
        {
            InitializeComponent();

            item = _item;
            // Only FilterECD reminders set the name label, as ECD followed by their Data; for
            // others Name is left as it is.
            if (item.Type == IxroVio.Data.DataInfo.ReminderType.FilterECD)
            {
                Name.Content = $"ECD ({item.Data.ToString()})";
            }
            // Neither part is zero-padded, so 9 hours and 5 minutes shows as 9:5.
            Time.Content = $"{item.hours}:{item.minute}";
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Outside a StackPanel a click does nothing, and any error is swallowed.
                if (this.Parent is StackPanel)
                {
                    ((StackPanel)this.Parent).Children.Remove(this);
                    DefaultData.RemoveReminder(item);
                }
            }
            catch { }
        }
    }
}
