/*
 * Shows or clears a Loader control in a WPF Grid by queuing the change on the given dispatcher.
 */
using IxroVio.Forms.Controls;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IxroVio.Helpers
{
    public class SetLoaderHelper
    {
        /// <summary>
        /// When x is 1, the grid's children are replaced with a new Loader; any other value clears
        /// them. Join waits only until BeginInvoke has queued the change, not until it runs. The
        /// grid therefore updates whenever the dispatcher processes the queue.
        /// </summary>
        public static void SetLoader(int x, Dispatcher disp, Grid grid)
        {
            if (x == 1)
            {

                Thread thread = new Thread(() =>
                {
                    disp.BeginInvoke(new System.Action(() =>
                    {
                        grid.Children.Clear();
                        Loader load = new Loader();
                        grid.Children.Add(load);
                    }));
                });
                thread.Start();
                thread.Join();
            }
            else
            {
                Thread thread = new Thread(() =>
                {
                    disp.BeginInvoke(new System.Action(() =>
                    {
                        grid.Children.Clear();
                    }));
                });
                thread.Start();
                thread.Join();

            }
        }
    }
}
