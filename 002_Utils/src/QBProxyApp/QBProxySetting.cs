using System;
using System.Configuration;

namespace QBProxyApp
{
    public class QBProxySetting
    {
        private static QBProxySetting _instance;
        public static QBProxySetting Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new QBProxySetting();
                }
                return _instance;
            }
        }

        public string AppPath { get; set; }
        public string QBReqFile { get; set; }
        public string QBResFile { get; set; }
        public string QBOnlineFile { get; set; }

        public QBProxySetting()
        {
            AppPath = ConfigurationManager.AppSettings["AppPath"];
            if (string.IsNullOrEmpty(AppPath))
                AppPath = AppDomain.CurrentDomain.BaseDirectory;
            QBReqFile = ConfigurationManager.AppSettings["QBReqFile"] ?? "QBReqMemoryFile";
            QBResFile = ConfigurationManager.AppSettings["QBResFile"] ?? "QBResMemoryFile";
            QBOnlineFile = ConfigurationManager.AppSettings["QBOnlineFile"] ?? "QBOnlineFile";
        }
    }
}
