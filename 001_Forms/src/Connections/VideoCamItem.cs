/*
 * Buffers encoded video frames pushed by an AccordRTSPStream and shows them one per timer tick in
 * a WPF Image. Start clears the buffer, builds the stream, subscribes FrameReceiveByte, runs
 * LoadByTimer on a worker task and starts the timer. Stop reverses these steps. The stream
 * callback and the timer callback both touch the Frames list, so each access locks on it. New
 * frames go in at index 0, and each tick shows and removes the last element, which is the earliest
 * one still held.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Timers;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.IO;
using System.Windows.Media.Imaging;

namespace Connections
{
    public class VideoCamItem
    {
        public string Url { get; set; } = "";
        public int Interval { get; set; } = 500;
        public Image Polygon { get; set; }
        System.Windows.Threading.Dispatcher Dispatcher;


        private AccordRTSPStream st;
        private Timer timer;

        /// <summary>
        /// Holds between 0 and 101 frames: the list is emptied whenever it already has more than
        /// 100 before an insert.
        /// </summary>
        private List<byte[]> Frames = new List<byte[]>();

        public VideoCamItem(Image polygon, string url, int interval, Dispatcher dispatcher)
        {
            this.Polygon = polygon;
            this.Url = url;
            this.Interval = interval;             
            this.Dispatcher = dispatcher;
            timer = new Timer();
            timer.Interval = interval;
            timer.Elapsed += TimerCallBack;
        }
        /// <summary>
        /// Decodes encoded image bytes through a MemoryStream. The call inside the dispatcher
        /// lambda creates the BitmapImage on the UI thread that owns Polygon.
        /// </summary>
        public static BitmapImage ConvertByteArrayToBitmapImage(byte[] bytes)
        {
            MemoryStream stream = new MemoryStream(bytes);
            stream.Seek(0, SeekOrigin.Begin);

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = stream;
            image.CacheOption = BitmapCacheOption.None;
            image.EndInit();
            return image;


        }
        private async void TimerCallBack(object sender, ElapsedEventArgs e)
        {
            byte[] page;
            lock (Frames)
            {
                // An empty buffer gives null, so the tick then does nothing.
                page = Frames.Count > 0 ? Frames[Frames.Count - 1] : null;
            }
            if (page != null)
            {
                // The Elapsed event runs on a thread-pool thread, so the Image must be updated
                // through its Dispatcher. Awaiting the operation makes the removal below wait
                // until the frame is shown.
                await Dispatcher.BeginInvoke(new Action(() =>
                     {
                         Polygon.Source = null;
                         Polygon.Source = ConvertByteArrayToBitmapImage(page);
                         Polygon.UpdateLayout();
                         frameInserted?.Invoke(Polygon, true);
                     }));
                // The list is matched by reference, so only this array is removed. If Stop or
                // Start cleared the list meanwhile, nothing is removed.
                lock (Frames)
                {
                    Frames.Remove(page);
                }

            }
        }
        private async void FrameReceiveByte(byte[] data)
        {
            lock (Frames)
            {
                // Example: with 101 frames held, the list is emptied and only the new frame
                // remains.
                if (Frames.Count > 100)
                {
                    Frames.Clear();
                }
                Frames.Insert(0, data);
            }
            GC.Collect();
        }
        public void Start()
        {
            try
            {
                lock (Frames) Frames.Clear();
                st = new AccordRTSPStream(Url);
                st.ReceiveByte += FrameReceiveByte;
                // One interval value drives both the stream's loading and the display timer.
                int time = Interval;
                Task.Run(() => st.LoadByTimer(time));
                timer.Interval = time;
                timer.Start();
            }
            catch (Exception e)
            {
                // Startup errors are shown in a message box and are not rethrown.
                IxroVio.Forms.Controls.WMessageBox.Show(e.Message, false, false, true);
            }

        }
        public void Stop()
        {
            try
            {
                timer.Stop();
                st.Stop();
                // Unsubscribing and dropping the stream lets a later Start attach a fresh one
                // without duplicate handlers.
                st.ReceiveByte -= FrameReceiveByte;
                st = null;
                lock (Frames) Frames.Clear();
            }
            catch (Exception e)
            {
                IxroVio.Forms.Controls.WMessageBox.Show(e.Message, false, false, true);
            }

        }

        /// <summary>
        /// Raised on the UI thread after each frame is shown, with the Image and true.
        /// </summary>
        public delegate void FrameInserted(object data, bool res);
        public event FrameInserted frameInserted;
    }
}
