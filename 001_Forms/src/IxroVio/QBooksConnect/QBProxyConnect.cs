/*
 * Implements IQBConnection by wrapping each request in a QBMessage and handing it to a
 * QBProxyWatcher, which exchanges it with a separate proxy process through files. The open, end
 * and version calls do no work here.
 */
using System;

namespace IxroVio.QBooksConnect
{
    public class QBProxyConnect : IQBConnection
    {

        QBProxyWatcher watcher = new QBProxyWatcher();
        internal static void ClearFiles()
        {
            QBProxyWatcher.ClearFiles();
        }

        public void CloseConnection()
        {
            // Sends a type 3 message built from the session login without awaiting the returned
            // task.
            var msg = new QBMessage(3, "RenvaRa" + Data.SessionInfo.Instance.login, "RenvaRa" + Data.SessionInfo.Instance.login + "1265", "", "");
            watcher.ProcessMessage(msg);
        }
        public void EndSession(string ticket)
        {
        }

        public string[] get_QBXMLVersionsForSession(string ticket)
        {
            return new string[] { "vers" };
        }

        public string[] get_QBXMLVersionsForSession()
        {
            return new string[] { "vers" };
        }

        public void OpenConnection(string appID, string appName)
        {
        }

        public string ProcessRequest(string ticket, string inputRequest)
        {
            var msg = new QBMessage(2, "RenvaRa" + Data.SessionInfo.Instance.login, "RenvaRa" + Data.SessionInfo.Instance.login + "1265", inputRequest, Helpers.DateHelper.GetUnixTime(DateTime.Now).ToString());
            // Blocks on Result. XML is empty if the write or the reply times out, each after about
            // 50 seconds.
            var res = watcher.ProcessMessage(msg).Result;
            return res.XML;
        }
    }
}
