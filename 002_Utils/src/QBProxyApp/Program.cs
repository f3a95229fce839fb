using QBProxyApp.QuickBooks;
using System;
using System.Windows.Forms;

namespace QBProxyApp
{
    static class Program
    {
        // QBProxyApp.exe [folder]: the folder of the request/response files, else the App.config setting.
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
                QBProxySetting.Instance.AppPath = args[0];

            QBConnect qbConnect = new QBConnect("", "RenvaRa");
            MemoryWhacher whacher = new MemoryWhacher(qbConnect);
            Application.Run();
            GC.KeepAlive(whacher);
        }
    }
}
