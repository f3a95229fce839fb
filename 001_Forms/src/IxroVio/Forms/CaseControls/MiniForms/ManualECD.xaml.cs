using IxroVio.Data;
using System;
using System.Windows;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// The case's estimated completion date set by hand (the case param manual_ecd, which WFItem.GetManualECD reads)
    /// </summary>
    public partial class ManualECD : Window
    {
        private readonly WFItem env;

        public ManualECD(WFItem _env)
        {
            InitializeComponent();
            env = _env;
            if (env.GetManualECDDate(out DateTime d))
                DateECD.SelectedDate = d;
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            if (!DateECD.SelectedDate.HasValue)
                return;
            string v = DateECD.SelectedDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
            DefaultData.Instance.SetCaseParam(env.Envelope_id, "manual_ecd", v);
            await DataReader.SetCaseParam(env.Envelope_id, "manual_ecd", v);
            Close();
        }

        private async void Clear_Click(object sender, RoutedEventArgs e)
        {
            DefaultData.Instance.DeleteCaseParam(env.Envelope_id, "manual_ecd");
            await DataReader.DeleteCaseParam(env.Envelope_id, "manual_ecd");
            Close();
        }
    }
}
