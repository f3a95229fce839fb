/*
 * A WPF user control that fetches per-user statistic records for a period chosen in a date picker.
 * It groups them by user_id or by env_id and shows one PersStatRow per group in BSList, skipping
 * groups whose IfDurExist returns false. Button_Click fetches the records into Loadlist and sets
 * Loaded; the radio handlers then regroup that cached list without fetching again. ExcelBtn_Click
 * copies the rows currently shown into a new Excel workbook. SetLoader shows or clears a spinner
 * around each step.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Statistic.miniForms;
using Microsoft.Office.Interop.Excel;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Threading;

namespace IxroVio.Forms.Statistic
{
    /// <summary>
    /// Логика взаимодействия для PersStats.xaml
    /// </summary>
    public partial class PersStats : UserControl
    {
        /// <summary>
        /// Holds the records from the last fetch, so regrouping reads from here and finds nothing
        /// until Button_Click has run once.
        /// </summary>
        public List<PersStatItem> Loadlist = new List<PersStatItem>();
        public PersStats()
        {
            InitializeComponent();

            // The period defaults to start one week back.
            sdate.SelectedDate = DateTime.Now.AddDays(-7);

        }
        /// <summary>
        /// Gates RDVeh_MouseDown so switching the grouping does nothing before the first fetch.
        /// </summary>
        bool Loaded = false;
        /// <summary>
        /// True while rows are grouped by env_id; the Excel export uses it to order the first two
        /// header names.
        /// </summary>
        bool veh = false;




        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);
            // Day count is the ceiling of the span from the chosen date, or DisplayDate when none
            // is chosen, to now: a date 7.2 days back gives 8. It falls back to 15 only if the
            // rounded text fails to parse as an int.
            int daysFrom = int.TryParse(Math.Ceiling((DateTime.Now - (sdate.SelectedDate ?? sdate.DisplayDate)).TotalDays).ToString(), out int Value) ? Value : 15;
            var list = await DataReader.GetPersStat(daysFrom);

            Loadlist = list;


            // Old rows are removed first, since the loop below only appends.
            BSList.Children.Clear();
            foreach (var item in GetPersList(list))
            {
                var c = new PersStatRow(item.Key, item.Value);
                if (c.IfDurExist())
                {
                    BSList.Children.Add(c);
                }
            }
            Loaded = true;
            SetLoader(0);

        }


        /// <summary>
        /// Список Авто
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        Dictionary<long, List<PersStatItem>> GetList(List<PersStatItem> list)
        {
            // Buckets records by env_id, keeping input order inside each bucket; an empty list
            // gives an empty dictionary.
            var result = new Dictionary<long, List<PersStatItem>>();

            foreach (var item in list)
            {
                if (!result.ContainsKey(item.env_id))
                {
                    result.Add(item.env_id, new List<PersStatItem>());
                }
                result[item.env_id].Add(item);
            }

            return result;

        }

        /// <summary>
        /// Список Сотрудников
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        Dictionary<int, List<PersStatItem>> GetPersList(List<PersStatItem> list)
        {
            // Same bucketing as GetList, but keyed by user_id.
            var result = new Dictionary<int, List<PersStatItem>>();

            foreach (var item in list)
            {
                if (!result.ContainsKey(item.user_id))
                {
                    result.Add(item.user_id, new List<PersStatItem>());
                }
                result[item.user_id].Add(item);
            }

            return result;

        }




        private async void ExcelBtn_Click(object sender, RoutedEventArgs e)
        {
            SetLoader(1);

            try
            {
                // Creating Excel and the workbook runs on a worker task, while the code after each
                // await resumes on the UI thread to read the controls.
                Microsoft.Office.Interop.Excel.Application APP = await Task.Run(() => new Microsoft.Office.Interop.Excel.Application());
                Workbook WB = await Task.Run(() => APP.Workbooks.Add(1));
                APP.StandardFont = FontForExcel.font;


                Worksheet worksheet = await Task.Run(() => (Worksheet)WB.Worksheets.Add());
                worksheet.Name = "Staff Statistic";
                worksheet.Columns[1].ColumnWidth = 20;

                // Writes the four headings into row 2. In these Cells lookups the first index
                // picks the column and the second the row.
                for (int i = 1; i < 5; i++)
                {
                    string letter = "";
                    switch (i)
                    {
                        case 1:
                            letter = veh ? "Case" : "User";
                            break;
                        case 2:
                            letter = veh ? "User" : "Case";
                            break;
                        case 3:
                            letter = "Status";
                            break;
                        case 4:
                            letter = "Hours";
                            break;
                    }

                    worksheet.Cells[i][2].EntireRow.Font.Bold = true;
                    worksheet.Cells[i][2].Style.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    worksheet.Columns[i].ColumnWidth = 30;

                    worksheet.Cells[i][2] = letter;
                }

                // Data starts at row 3. Each group takes one bold row with its CarDesc text in
                // column 1, followed by one row per item with person, status and duration in
                // columns 2 to 4.
                int en = 3;
                foreach (PersStatRow v in BSList.Children)
                {
                    worksheet.Cells[1][en] = v.CarDesc.Text + "\r\n";
                    worksheet.Cells[1][en].EntireRow.Font.Bold = true;
                    en++;
                    foreach (PersStatRowItem i in v.BTable.Children)
                    {
                        worksheet.Cells[2][en] = i.Pers.Content?.ToString() + "\r\n";
                        worksheet.Cells[3][en] = i.Stat.Content?.ToString() + "\r\n";
                        worksheet.Cells[4][en] = i.Dur.Content?.ToString() + "\r\n"; ;
                        en++;
                    }
                }


                // Shows Excel and hands the workbook to the user; nothing is saved here.
                APP.Visible = true;
                APP.UserControl = true;

            }
            catch (Exception ex)
            {
                // Any Excel failure is reported in a message box, and the loader is still cleared
                // afterwards.
                WMessageBox.Show("Excel Error \r\n" + ex.Message, true, false, false);
            }

            SetLoader(0);
        }

        #region Shadder

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // Toggles collapse: below 85 the height returns to automatic sizing (NaN), otherwise
            // it is fixed at 80.
            if (this.Height < 85)
            {
                this.Height = Double.NaN;
                return;
            }
            this.Height = 80;
        }



        #endregion

        /// <summary>
        /// Loader
        /// </summary>
        /// <param name="x"></param>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                // The thread only queues the change with BeginInvoke, so Join waits for the
                // queuing, not for the spinner to be drawn; the dispatcher applies it later.
                Thread myNewThread = new Thread(delegate ()
                { this.Dispatcher.BeginInvoke(new System.Action(delegate ()
                {
                    Loader.Children.Clear();
                    Loader loader = new Loader();
                    Loader.Children.Add(loader);
                })); });
                myNewThread.Start();
                myNewThread.Join();
            }
            else
            {
                Thread myNewThread2 = new Thread(delegate ()
                {
                    this.Dispatcher.BeginInvoke(new System.Action(delegate ()
                    {
                        Loader.Children.Clear();
                    }));
                }); myNewThread2.Start();
                myNewThread2.Join();
            }

        }

        /// <summary>
        /// Appends env_id groups to BSList without clearing it, so the caller must clear it first.
        /// </summary>
        private void RDVeh_Checked()
        {
            SetLoader(1);
            veh = true;

            foreach (var item in GetList(Loadlist))
            {
                var c = new PersStatRow(item.Key, item.Value);
                if (c.IfDurExist())
                {
                    BSList.Children.Add(c);
                }
            }
            SetLoader(0);

        }

        private void RDStaff_Checked()
        {

            SetLoader(1);
            veh = false;

            foreach (var item in GetPersList(Loadlist))
            {
                var c = new PersStatRow(item.Key, item.Value);
                if (c.IfDurExist())
                {
                    BSList.Children.Add(c);
                }
            }
            SetLoader(0);
        }

        /// <summary>
        /// Clears BSList and rebuilds it by user when RDStaff is checked, otherwise by env_id.
        /// </summary>
        private void RDVeh_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!Loaded) return;
            BSList.Children.Clear();
            if (RDStaff.IsChecked == true)
            {
                RDStaff_Checked();
            }
            else { RDVeh_Checked(); }
        }

        private void RDVeh_Checked_1(object sender, RoutedEventArgs e)
        {
            // Passes nulls because RDVeh_MouseDown never reads its arguments.
            RDVeh_MouseDown(null, null);
        }
    }


}
