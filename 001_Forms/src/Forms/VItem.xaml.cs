/*
 * Code-behind for a WPF user control: its constructor only loads the control's markup, and the
 * class keeps a string field and its own Random instance.
 */
using Accord.Video.FFMPEG;
using AForge.Video;
using AForge.Video.DirectShow;
using AutoUpdaterDotNET;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Spreadsheet;
using GMap.NET.WindowsPresentation;
using Microsoft.Win32;
using Newtonsoft.Json;
using RabbitMQ.Client;
using System;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Speech.Synthesis;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using ZXing;
using ZXing.Common;

namespace IxroVio.Forms
{
    /// <summary>
    /// Логика взаимодействия для VItem.xaml
    /// </summary>
    public partial class VItem : UserControl
    {
        private string V = "IQWGGFSDHGFLSHDFOQWPIFUOIASFLISDHLFIHSOIFHOWEIF";

        Random rand = new Random();


        public VItem()
        {
            // Loads the paired XAML and connects its named elements, so any code that touches
            // those elements must run after this call.
            InitializeComponent();


        }
    }
}
