using System.Windows.Threading;

namespace IxroVio.Helpers
{
    /// <summary>
    /// Lets the UI thread's dispatcher run what is queued before the caller goes on
    /// </summary>
    public static class DispatcherHelper
    {
        /// <summary>
        /// Runs the dispatcher's queued work down to the given priority (by default: until layout and
        /// rendering are done), so that elements just added are measured and placed
        /// </summary>
        public static void WaitForPriority(DispatcherPriority priority = DispatcherPriority.Background)
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(priority, new DispatcherOperationCallback(f =>
            {
                ((DispatcherFrame)f).Continue = false;
                return null;
            }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
