using IxroVio;
using IxroVio.Constants;
using IxroVio.Data;
using IxroVio.Forms.ActivityForms;
using IxroVio.Forms.ActivityForms.AssSurvControl;
using IxroVio.Forms.ActivityForms.QuestsControl;
using IxroVio.Forms.ActivityForms.RepControl;
using IxroVio.Forms.CaseControls.WFViewControls;
using IxroVio.Forms.UserControlls;
using IxroVio.Handlers;
using IxroVio.Helpers;
using IxroVio.Models;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.NewCaseFlow
{
    public partial class CustomerDataAndAuth : ContentControl
    {
        public CustomerDataAndAuth()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (xGeneral.ActualHeight > 0)
            {
                xGeneral.Height = 0;
                if (sender is Button button)
                    button.Tag = "1";
            }
            else
            {
                xGeneral.Height = double.NaN;
                if (sender is Button button)
                    button.Tag = "0";
            }
        }
    }
}
