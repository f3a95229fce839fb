/*
 * Hosts the statistics screen: menu labels whose numeric Tag chooses which report panel fills
 * NewFlow, plus a time diagram loaded into SFlow in the background while a loader shows in
 * mLoader. The constructor starts that load, then shows panel 1 and highlights its label. Each
 * click repeats the same pair, SelectItem then SetLabel, with the clicked label's Tag.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Statistic.miniForms;

namespace IxroVio.Forms.Statistic
{
    /// <summary>
    /// Логика взаимодействия для Statistic.xaml
    /// </summary>
    public partial class Statistic : UserControl
    {
        public Statistic()
        {
            InitializeComponent();
            // Load is async void, so the constructor goes on once the diagram work is handed to
            // the thread pool; the panel and highlight below appear before the diagram does.
            Load();
            SelectItem(1);
            SetLabel(1);
        }

        private void SelectItem(int x)
        {
            // Tags 1 to 7 each pick one panel; any other number, including the 0 a failed parse
            // leaves in Menu_Click, falls to the default and shows the same panel as 1.
            switch (x)
            {
                case 1:
                    NewFlow.Children.Clear();
                    NewFlow.Children.Add(new BucketStats());
                    break;
                case 2:
                    NewFlow.Children.Clear();
                    NewFlow.Children.Add(new EstimateStats());
                    break;
                case 3:
                    NewFlow.Children.Clear();
                    NewFlow.Children.Add(new PersStats());
                    break;
                case 4:
                    NewFlow.Children.Clear();
                    NewFlow.Children.Add(new WorkTime());
                    break;
                case 5:
                    NewFlow.Children.Clear();
                    NewFlow.Children.Add(new CaseReportFlow());
                    break;
                case 6:
                    NewFlow.Children.Clear();
                    NewFlow.Children.Add(new ExcelReports());
                    break;
                case 7:
                    NewFlow.Children.Clear();
                    var x1 = new UserDFRPanel();
                    NewFlow.Children.Add(x1);
                    // Only this panel needs an explicit Load call, made after it is already in
                    // NewFlow.
                    x1.Load();
                    break;

                default: NewFlow.Children.Clear();
                    NewFlow.Children.Add(new BucketStats());
                    break;
            }

         
        }

        private void SetLabel(int x)
        {
            // A child that is not a Label or has no Tag throws inside the try and is skipped with
            // its colors unchanged.
            foreach (var l in mButtonsList.Children)
            {
                try
                {
                    int.TryParse(((Label)l).Tag.ToString(), out int res);
                    if (res == x)
                    {
                        ((Label)l).Foreground = "#4D80EF".ToBrush();
                        ((Label)l).Background = "#444141".ToBrush();
                    }
                    else
                    {
                        ((Label)l).Foreground = "#979797".ToBrush();
                        ((Label)l).Background = "#343434".ToBrush();
                    }
                }
                catch { }

            }
        }

        private void Menu_Click(object sender, MouseButtonEventArgs e)
        {
            int.TryParse(((Label)sender).Tag.ToString(), out int res);
            SelectItem(res);
            SetLabel(res);
        }


        private void SetLoader()
        {
            mLoader.Children.Clear();
            Loader loader = new Loader();
            mLoader.Children.Add(loader);
        }

        public async void Load()
        {
            SetLoader();
            try
            {
                TimeDiagram tm = new TimeDiagram();
                // Only Diagram runs on the thread pool; tm is added to SFlow back on the calling
                // thread after the await.
                await Task.Run(() => tm.Diagram());
                SFlow.Children.Add(tm);
            }
            catch { }
            // Failures are swallowed, so the loader is cleared on both paths and the diagram
            // simply does not appear.
            mLoader.Children.Clear();

        }

        private void AddItem(Data.WFItem env)
        {
            // BeginInvoke lets this be called from any thread; the DurItem is built and appended
            // on the dispatcher thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                DurItem d = new DurItem(env);
                SFlow.Children.Add(d);
            }));
        }
    }
}
