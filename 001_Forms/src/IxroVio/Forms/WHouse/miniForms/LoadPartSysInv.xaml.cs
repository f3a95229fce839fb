using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IxroVio.Connection.PartSystems;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Statistic.miniForms;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// The invoices of a parts system (the LOAD FROM list of AddPartInvoice; Keystone's are read with
    /// DataReader.GetKeystone), searched by RO or order number; choosing one (PartSysInvRow raises
    /// PartSysInvChoosen, which AddPartInvoice takes) closes the window
    /// </summary>
    public partial class LoadPartSysInv : Window
    {
        private readonly string system;

        public LoadPartSysInv(string _system)
        {
            InitializeComponent();
            system = _system ?? "";
            WFEventManager.Instance.RiseAction += EventsAction;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            List<PartSysInvoice> list = new List<PartSysInvoice>();
            if (system.Trim().ToLower() == "keystone")
                list = await DataReader.GetKeystone();
            foreach (var inv in list)
                InvList.Children.Add(new PartSysInvRow(inv));
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            foreach (var r in InvList.Children)
            {
                if (r is PartSysInvRow row)
                    row.Visibility = row.Search(Search.Text) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void EventsAction(object sender, Events ev, object data)
        {
            if (ev == Events.PartSysInvChoosen)
                Dispatcher.BeginInvoke(new System.Action(Close));
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            WFEventManager.Instance.RiseAction -= EventsAction;
        }
    }
}
