/*
 * Shows one payroll exception as a row with its name, description, type and one extra value whose
 * source depends on the exception type, and offers delete and edit actions on the same item
 * object. The constructor fills every label once, so later changes to the item are not reflected
 * in the row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Логика взаимодействия для PEXRow.xaml
    /// </summary>
    public partial class PEXRow : UserControl
    {
        public Data.PAYROLL.PayRollException item;
        public PEXRow(Data.PAYROLL.PayRollException p)
        {
            InitializeComponent();
            item = p;
            PexName.Content = item.name;
            Desc.Content = item.description;
            Type.Content = item.Type.ToString();
            // Types other than the three handled cases leave the Data label with whatever content
            // the markup gives it.
            switch (item.type)
            {
                case (int)IxroVio.Data.PAYROLL.PEXTypes.KPI_LINE_BONUS:
                    {
                        // When user_id cannot be read, the name for user id 0 is shown instead.
                        if (item.GetIntData("user_id", out int value))
                            this.Data.Content = IxroVio.Data.DefaultData.Instance.GetNameOfUser(value);
                        else
                            this.Data.Content = IxroVio.Data.DefaultData.Instance.GetNameOfUser(0);
                    }
                    break;
                case (int)IxroVio.Data.PAYROLL.PEXTypes.KPI_WORKHOUR_LINE_BONUS:
                case (int)IxroVio.Data.PAYROLL.PEXTypes.WORK_HOUR_BONUS:
                    {
                        // A stored 3.5 shows as "3.50"; when the lookup fails the label shows "0".
                        if (item.GetDoubleData("value", out double value))
                            this.Data.Content = value.ToString("F2");
                        else
                            this.Data.Content = 0.ToString();
                    }
                    break;
            }
        }

        private async void DelBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The row leaves the UI before the save is awaited, so it is gone even if saving fails
            // or is slow; the event is raised only after the save finishes.
            Helpers.ControlHelper.RemoveFromParent(this);
            await IxroVio.Data.DataReader.SavePayRollException(item, true);
            EvenManager.WFEventManager.Event(this, EvenManager.Events.SetPEX, item);
        }

        private void Edit_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PEXWindow pEXWindow = new PEXWindow(item);
            pEXWindow.ShowDialog();
        }
    }
}
