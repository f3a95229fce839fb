/*
 * Reads video frames from a stream URL with an FFmpeg-backed reader, encodes each one as JPEG into
 * a shared byte buffer, and hands that buffer to subscribers on a timer. LoadByTimer sets the
 * interval, subscribes the callback, opens the reader, starts the timer and runs Load on a worker
 * task. Load keeps replacing the buffer until Stop is called or the reader closes. The timer
 * callback publishes whatever buffer is newest, so the delivery rate follows the interval rather
 * than the stream's frame rate.
 */
using Accord.Video.FFMPEG;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace Connections
{
    /// <summary>
    /// Реализация через Accord.Video.FFMPEG
    /// </summary>
    public class AccordRTSPStream
    {
        /// <summary>
        /// Latest JPEG-encoded frame, written by Load and read by the timer callback; it stays null
        /// until the first frame is encoded.
        /// </summary>
        private byte[] frame = null;
        System.Timers.Timer timer = null;
        VideoFileReader reader = new VideoFileReader();
        bool stop = false;
        string url = "";
        public delegate void FrameByteReceived(byte[] data);
        public event FrameByteReceived ReceiveByte;
        public AccordRTSPStream(string url)
        {
            this.url = url;
            timer = new System.Timers.Timer();
        }
        public void Stop()
        {
            this.stop = true;
            this.timer.Stop();
        }
        /// <summary>
        /// Any exception from opening or reading ends the loop without raising anything to
        /// subscribers.
        /// </summary>
        public async void Load()
        {
            try
            {
                reader.Open(url);
                while (reader.IsOpen && stop == false)
                {
                    using (var videoFrame = (!stop) ? reader.ReadVideoFrame() : null)
                        using (var stream = new MemoryStream())
                    {
                        videoFrame.Save(stream, ImageFormat.Jpeg);
                        // A new array is assigned as a whole, so the timer thread sees either the
                        // previous frame or the new one.
                        frame = stream.ToArray();
                    }
                }
                reader.Close();
            }
            catch (Exception)
            {
            }
        }

        public void LoadByTimer(int interval)
        {
            timer.Interval = interval;
            timer.Elapsed += TimerCallBack;

            reader.Open(url);
            timer.Start();

            Task.Run(() =>
            {
                Load();
            });
        }
        private void TimerCallBack(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Ticks before the first frame arrive raise nothing.
                if (frame != null)
                    ReceiveByte?.Invoke(frame);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void TimerCallBack2(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (reader.IsOpen)
                {
                    using (var ms = new MemoryStream())
                    {
                        var img = reader.ReadVideoFrame();
                        img.Save(ms, ImageFormat.Jpeg);
                        ReceiveByte?.Invoke(ms.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
    }
}
