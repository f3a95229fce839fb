using AForge.Video;
using AForge.Video.DirectShow;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace IxroVio.Connection
{
    public class CamClass
    {
        public string IP { get; set; }
        public int Port { get; set; }
        public IPEndPoint EPoint { get; set; }
        public static CamClass _ins;


        public VideoCaptureDevice cam;
        public List<Exception> ErrorList = new List<Exception>();
        public UdpClient udpClient = new UdpClient();

        private int Interval = 2;
        private int Counter;

        public void SetCam()
        {
            try
            {

                if (cam != null)
                {
                    cam.NewFrame -= NewFrame;
                    cam = null;
                }

                FilterInfoCollection videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
                cam = new VideoCaptureDevice(videoDevices[0].MonikerString);
                cam.NewFrame += NewFrame;

            }
            catch (Exception ex)
            {
                ErrorList.Add(ex);
            }
        }

        public static void Start()
        {
            try
            {
                if (INS.cam != null)
                    INS.cam.Start();
            }
            catch (Exception ex)
            {
                INS.ErrorList.Add(ex);
            }
        }

        public static void Stop()
        {
            try
            {
                if (INS.cam != null)
                    INS.cam.Stop();
            }
            catch (Exception ex)
            {
                INS.ErrorList.Add(ex);
            }
        }


        private void NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            Counter++;

            if (Counter > Interval)
            {
                Counter = 0;
                Bitmap bm = new Bitmap(eventArgs.Frame, new Size(600, 600));

                try
                {
                    using (MemoryStream ms = new MemoryStream())
                    {

                        bm.Save(ms, ImageFormat.Jpeg);
                        byte[] imageInByte = ms.ToArray();
                        udpClient.Send(imageInByte, imageInByte.Length, EPoint);

                    }
                }
                catch
                {

                }

            }
        }


        public static CamClass INS
        {
            get 
            {
                if (_ins == null)
                    _ins = new CamClass();

                return _ins;
            }
        }

        public static CamClass GetCam(string ip,int port)
        {
            try
            {
                INS.IP = ip; INS.Port = port;
                INS.EPoint = new IPEndPoint(IPAddress.Parse(ip), port);
                INS.SetCam();
            }
            catch (Exception ex)
            {
                INS.ErrorList.Add(ex);
            }

            return INS;
        }

        public static bool CamExist()
        {
            try
            {

            
                FilterInfoCollection videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
                if (videoDevices.Count > 0)
                    return true;
            }
            catch
            {

            }

            return false;
        }
    }
}
