using IxroVio.Connection;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms;
using IxroVio.Forms.Auth;
using IxroVio.Properties;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxroVio
{
    /// <summary>
    /// The main window: the menu of MenuButtons, the company choice after sign-in, and the area screens
    /// </summary>
    public partial class MainWindow : Window
    {
        public static bool msg_show_now = false;
        public static bool sms_show_now = false;
        public static bool call_show_now = false;
        // the local message store (Settings.UseDB), the event socket and the Asterisk manager connection
        public static IStrategy strategy;
        public static SocketConnect socket;
        public static AsterManager aster;

        public MainWindow()
        {
            InitializeComponent();
            foreach (MenuButtons mb in Enum.GetValues(typeof(MenuButtons)))
            {
                Button btn = new Button { Content = mb.ToString(), Tag = mb, Height = 36, Margin = new Thickness(4, 4, 4, 0) };
                btn.Click += MenuBtn_Click;
                MenuPanel.Children.Add(btn);
            }
            // a new case (NewCaseCreateWindow): no screen of the program carries a new-case control
            Button newCase = new Button { Content = "New Case", Height = 36, Margin = new Thickness(4, 4, 4, 0) };
            newCase.Click += (s, e) => new Forms.Schedule.miniforms.NewCaseCreateWindow().ShowDialog();
            MenuPanel.Children.Add(newCase);
            MenuPanel.IsEnabled = false;
            ShowCompanies();
        }

        /// <summary>
        /// Lights the place of new calls or SMS while they wait to be shown
        /// </summary>
        public static void SetColorBoolPlace(Panel place, bool show_now)
        {
            place.Background = show_now ? new SolidColorBrush(Color.FromRgb(0xE0, 0x43, 0x43)) : Brushes.Transparent;
        }

        private void ShowCompanies()
        {
            CompanyPanel.Children.Clear();
            foreach (var c in SessionInfo.Instance.companies)
            {
                string name = c.ipList.Count > 0 ? c.ipList[0].company : c.company_id.ToString();
                CompanyPanel.Children.Add(new CompanyItem(c.company_id, name) { cSet = SetCompany });
            }
            CompanyPanel.Visibility = Visibility.Visible;
            if (CompanyPanel.Children.Count == 1)
            {
                ((CompanyItem)CompanyPanel.Children[0]).ForceClick();
            }
        }

        private async void SetCompany(object sender, object data)
        {
            DataReader.SetCompany((int)data);
            CompanyPanel.Visibility = Visibility.Collapsed;
            lbUser.Content = SessionInfo.Instance.Name + " - " + ((CompanyItem)sender).CName.Content;
            await DataReader.ReadCompanyParams();
            await DataReader.ReadStatusConfig();
            await DataReader.ReadItems();
            MenuPanel.IsEnabled = true;
            socket = new SocketConnect();
            _ = Task.Run(socket.Start);
            aster = new AsterManager();
            aster.Start();
            WFEventManager.Instance.RiseAction += (s, ev, d) => { if (ev == Events.AsterStartCall) aster.Aster.SendCallFromExt(d); };
            WFEventManager.Instance.RiseAction += (s, ev, d) => { if (ev == Events.OpenResult) new Forms.CaseControls.CaseDetailWindow(Convert.ToInt64(d)).Show(); };
            WFEventManager.Instance.RiseAction += async (s, ev, d) => { if (ev == Events.OpenCaseFolder) new Forms.FileManager.FileManager(await DataReader.ReadCaseFolder(Convert.ToInt64(d)), d.ToString()).Show(); };
            if (Settings.Default.UseDB)
            {
                string db = Path.Combine(DefaultData.Instance.cFolder, "DataBase", "DBMessage_" + SessionInfo.Instance.user_id + ".sqlite");
                bool made = !File.Exists(db);
                strategy = new MessageStrategy();
                strategy.InitDB(db);
                if (made) await strategy.CreatedDBforMessages(0);
            }
            await StartMsgRules();
        }

        private void MenuBtn_Click(object sender, RoutedEventArgs e)
        {
            switch ((MenuButtons)((Button)sender).Tag)
            {
                // each area's first screen opens here as that area comes into the build
                case MenuButtons.Workflow:
                    MainGrid.Children.Clear();
                    MainGrid.Children.Add(new WFlow());
                    break;

                case MenuButtons.List:
                    MainGrid.Children.Clear();
                    var listPage = new Forms.ListControls.ListPage();
                    listPage.Unloaded += (s, ev) => listPage.Dispose();
                    MainGrid.Children.Add(listPage);
                    _ = listPage.AdditemsNew();
                    break;

                case MenuButtons.Metrics:
                    MainGrid.Children.Clear();
                    MainGrid.Children.Add(new Forms.Statistic.Statistic());
                    break;

                case MenuButtons.Feed:
                    MainGrid.Children.Clear();
                    MainGrid.Children.Add(new Forms.FeedForm.FeedFlow());
                    break;

                case MenuButtons.Settings:
                    MainGrid.Children.Clear();
                    MainGrid.Children.Add(new Forms.Settings.SettingsPage());
                    break;
                case MenuButtons.MenuTools:
                    MainGrid.Children.Clear();
                    MainGrid.Children.Add(new Forms.Tools.ToolsPage());
                    break;

                case MenuButtons.SCHEDULE:
                    MainGrid.Children.Clear();
                    var scheduleFlow = new Forms.Schedule.ScheduleFlow();
                    scheduleFlow.Loaded += (s, a) => { if (scheduleFlow.Menu.Children.Count == 0) scheduleFlow.Generate(); };
                    MainGrid.Children.Add(scheduleFlow);
                    break;

                case MenuButtons.WHOUSE:
                    MainGrid.Children.Clear();
                    MainGrid.Children.Add(new Forms.WHouse.WHFlow());
                    break;
                default:
                    break;
            }
        }
    }
}
