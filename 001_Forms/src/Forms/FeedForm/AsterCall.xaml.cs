using IxroVio.Data;
using IxroVio.Forms.Controls;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.FeedForm
{
    /// <summary>
    /// Interaction logic for AsterCall.xaml
    /// </summary>
    public partial class AsterCall : UserControl
    {
        System.Timers.Timer timer = new System.Timers.Timer();
        public AsterCall(long env_id)
        {
            InitializeComponent();
            DefaultData.Instance.GetItem(env_id, out WFItem item,false,false);
            ColItem item1 = new ColItem(item);
            item1.SetFullName();
            item1.HandleZoom(true);
            item1.HandleZoom(true);
            item1.HandleZoom(true);
            
            Main.Children.Add(item1);

            timer.Interval = 20000;
            timer.Enabled = true;
            timer.Elapsed += CloseTimer;

            timer.Start();
        }
        private void CloseTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                timer.Stop();
                if(Parent is StackPanel)
                {
                    Dispatcher.BeginInvoke(new System.Action(() => {
                        (Parent as StackPanel).Children.Remove(this);
                    }));
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            CloseTimer(null, null);
        }
    }
}
