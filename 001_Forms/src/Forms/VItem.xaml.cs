using Accord.Video.FFMPEG;
using AForge.Video;
using AForge.Video.DirectShow;
using AutoUpdaterDotNET;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Spreadsheet;
using IxroVio.Database;
using IxroVio.Equipment;
using IxroVio.Equipment.Scanner;
using IxroVio.Forms.Audio;
using IxroVio.Forms.BtItem;
using IxroVio.Forms.Documents;
using IxroVio.Forms.Estimation;
using IxroVio.Forms.LabelPrint;
using IxroVio.Forms.Lists;
using IxroVio.Forms.Logins;
using IxroVio.Forms.Mapping;
using IxroVio.Forms.Orders;
using IxroVio.Forms.References;
using IxroVio.Forms.Supports;
using IxroVio.Forms.TakingOver;
using IxroVio.Forms.Updater;
using IxroVio.Modules;
using GMap.NET.WindowsPresentation;
using Microsoft.Win32;
using Newtonsoft.Json;
using RabbitMQ.Client;
using System;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.Remoting.Messaging;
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
            InitializeComponent();


        }
    }
}
