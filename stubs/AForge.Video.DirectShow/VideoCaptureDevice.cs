// Stand-in for AForge.Video.DirectShow's VideoCaptureDevice, a capture device named by its moniker
// that raises NewFrame for each captured frame once started. The stand-in reaches no DirectShow
// device (FilterInfoCollection lists none), so Start fails for any moniker and no frame is raised.
using System;
using System.IO;

namespace AForge.Video.DirectShow
{
    public class VideoCaptureDevice
    {
        private readonly string deviceMoniker;

        public VideoCaptureDevice(string deviceMoniker)
        {
            this.deviceMoniker = deviceMoniker;
        }

#pragma warning disable 67 // no device, so no frame to raise
        public event NewFrameEventHandler NewFrame;
#pragma warning restore 67

        public void Start()
        {
            throw new IOException("Video capture device not found: " + deviceMoniker);
        }

        public void Stop()
        {
            // Start never succeeds, so there is no capture to stop.
        }
    }
}
