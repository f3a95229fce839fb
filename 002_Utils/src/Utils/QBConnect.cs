/*
 * Implements QBdataReaded over the QBXMLRP2 RequestProcessor2. Each IsConnect or ProcessRequest
 * call first ends any open session, then opens a new connection and session using the caller's app
 * id and name. The session's reported qbXML version replaces the qb_max_vers token in requests.
 * Exceptions are recorded in ErrorList instead of being thrown.
 */
using System;
using System.Windows.Forms;
using Interop.QBXMLRP2;

namespace QBProxyApp.QuickBooks
{
    public class QBConnect : QBdataReaded
    {
        private RequestProcessor2 rp = null;
        private string ticket = null;
        private string maxVersion = null;
        public string appID = "APP_ID_PLACEHOLDER";
        public string appName = "RenvaRa";
        private string companyFile = "";
        private QBFileMode mode = QBFileMode.qbFileOpenDoNotCare;

        public ErrorInfoData ErrorList = new ErrorInfoData();

        public QBConnect(string app_id, string app_name)
        {
            appID = app_id;
            appName = app_name;
        }

        private void disconnectFromQB()
        {
            if (rp == null) return;
            try
            {
                if (ticket != null) rp.EndSession(ticket);
                rp.CloseConnection();
            }
            catch (Exception ex)
            {
                ErrorList.Add(DateTime.Now, ex);
            }
            // Cleared even when closing failed, so the next connect starts with a new processor.
            ticket = null;
            rp = null;
        }

        private bool connectToQB()
        {
            disconnectFromQB();
            try
            {
                rp = new RequestProcessor2();
                rp.OpenConnection(appID, appName);

                ticket = rp.BeginSession(companyFile, mode);
                var qbxmlVersions = rp.QBXMLVersionsForSession[ticket];
                // Takes the last entry in the version list reported for this session.
                maxVersion = qbxmlVersions[qbxmlVersions.Length - 1];

                return true;
            }
            catch (Exception ex)
            {
                ErrorList.Add(DateTime.Now, ex);
                return false;
            }
        }
        public string processRequestFromQB(string request)
        {
            try
            {
                if (this.ticket != null && this.rp != null)
                {
                    request = request.Replace("qb_max_vers", maxVersion); 
                    return this.rp.ProcessRequest(this.ticket, request);
                }
            }
            catch (Exception ex)
            {
                ErrorList.Add(DateTime.Now, ex);
                // On a failure, the exception text is returned as the response string.
                return ex.Message;
            }
            // Without an open session the result is null.
            return null;
        }

        public bool IsConnect(string appId, string appName)
        {
            appID = appId;
            this.appName = appName;
            return connectToQB();
        }

        public string ProcessRequest(string msg, string appId, string appName)
        {
            string ret = "";
            appID = appId;
            this.appName = appName;

            // A failed connect leaves the result empty; the session opened here stays open until
            // the next call disconnects it.
            if (connectToQB())
            {
                ret = processRequestFromQB(msg);
            }

            return ret;
        }
    }
}
