/*
 * Contract the watcher uses to open QuickBooks sessions and run requests.
 */
namespace QBProxyApp.QuickBooks
{
    public interface QBdataReaded
    {
        bool IsConnect(string appId, string appName);
        string ProcessRequest(string msg, string appId, string appName);
    }
}
