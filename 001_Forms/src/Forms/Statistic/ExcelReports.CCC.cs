/*
 * Shows or clears a loading indicator in the Loader panel, and reads CCC values out of note
 * strings made of semicolon-separated key=value pairs. One helper gets a number of hours and the
 * other gets a text block of lines.
 */
using Accord.Video.FFMPEG;
using AForge.Video;
using AForge.Video.DirectShow;
using AutoUpdaterDotNET;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using IxroVio.Forms.Controls;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using System;
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices.ComTypes;
using System.Speech.Synthesis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZXing;

namespace IxroVio.Forms.Statistic
{
    /// <summary>
    /// Логика взаимодействия для ExcelReports.xaml
    /// </summary>
    public partial class ExcelReports : UserControl
    {
        public void SetLoader(int x)
        {
            // Only 1 shows the loader; any other value just empties the panel.
            if (x == 1)
            {
                // The worker thread only queues the panel change onto the UI dispatcher, which
                // then runs it on the UI thread.
                Thread thread = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                        IxroVio.Forms.Controls.Loader el = new IxroVio.Forms.Controls.Loader();
                        Loader.Children.Add(el);

                    }));

                });
                thread.Start();
                // Join returns once the action is queued, so the panel may not have changed yet
                // when SetLoader returns.
                thread.Join();
            }
            else
            {
                Thread thread = new Thread(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Loader.Children.Clear();
                    }));
                });
                thread.Start();
                thread.Join();
            }
        }
        private double GetNoteCCCHours(string val)
        {
            double res = 0;
            // For "a=1;ccc_updated_lines_h=2.5", the second pair matches and res becomes 2.5;
            // parsing uses the current culture.
            foreach (string row in val.Split(';'))
            {
                var temp = row.Split('=');
                if (temp.Length > 1 && temp[0] == "ccc_updated_lines_h")
                {
                    // A failed parse sets res to 0, and a later matching pair overwrites an
                    // earlier one; with no match the result stays 0.
                    double.TryParse(temp[1], out res);
                }
            }
            return res;
        }
        private string GetNoteCCCLines(string val)
        {
            string res = "";
            foreach (string row in val.Split(';'))
            {
                var temp = row.Split('=');
                if (temp.Length > 1 && temp[0] == "ccc_clines")
                {
                    // For "ccc_clines=a#b@@c", the result is "a\r\nb\r\nc\r\n"; empty parts
                    // between '#' marks still add blank lines.
                    foreach (string tt in temp[1].Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        foreach (string ttt in tt.Split('#'))
                        {
                            res += ttt + "\r\n";
                        }
                    }
                }
            }
            return res;
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
