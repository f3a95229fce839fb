/*
 * Draws a bar diagram of accumulated time per status, showing a loader while it works. Diagram
 * reads the status history and totals durations per status on a worker thread. It scales each
 * total against the largest one and adds a labelled column per status. SetLoader adds or clears
 * the loader control.
 */
using IxroVio.Data;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Interaction logic for TimeDiagram.xaml
    /// </summary>
    public partial class TimeDiagram : UserControl
    {
        public TimeDiagram()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 1 shows the loader and any other value clears it. The UI change is queued via the
        /// dispatcher from a short-lived thread, and Join waits only for the queuing, not the
        /// update.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread thr = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(delegate ()
                    {
                        Loader.Children.Clear();
                        IxroVio.Forms.Controls.Loader l = new IxroVio.Forms.Controls.Loader();
                        Loader.Children.Add(l);
                    }));
                });
                thr.Start();
                thr.Join();
            }
            else
            {
                Thread thr = new Thread(() =>
                {
                    Dispatcher.BeginInvoke(new Action(delegate ()
                    {
                        Loader.Children.Clear();
                    }));
                });
                thr.Start();
                thr.Join();
            }
        }

        /// <summary>
        /// Being async void, callers cannot await completion. Any failure is swallowed, and the
        /// loader is still cleared at the end.
        /// </summary>
        public async void Diagram()
        {
            SetLoader(1);

            try
            {
                if (await DataReader.ReadStatusHistory(100))
                {
                    Dictionary<int, long> ls = await Task.Run(() => HistoryHelper.GetStatAllList(DefaultData.Instance.h_stat));

                    long mx = HistoryHelper.GetMaxDur(ls);
                    // A floor of 1 prevents division by zero when every total is zero or none
                    // exist.
                    mx = (mx > 0) ? mx : 1;

                    foreach (var i in ls)
                    {
                        await Dispatcher.BeginInvoke(new Action(delegate ()
                        {
                            try
                            {
                                // Integer math: a total of 30 against a maximum of 120 gives 25
                                // percent, so the column is 50 of at most 200 units high.
                                long value = (100 * i.Value) / mx;
                                long h = (200 * value) / 100;

                                string si;
                                // Status ids without a configured name are labelled "Unknown".
                                var stat = StatusConfig.Instance.GetNameStatus(i.Key, out si) ? si : "Unknown";
                                DiagramCol dc = new DiagramCol(stat, h);

                                ListStats.Children.Add(dc);
                            }
                            catch { }
                        }));

                        // Adds a 20 ms pause between columns.
                        Thread.Sleep(20);
                    }
                }
            }
            catch { }

            SetLoader(0);
        }
    }
}
