/*
 * Declares opening and closing a connection, ending a ticket's session, listing its XML versions,
 * and processing request strings.
 */
namespace IxroVio.QBooksConnect
{
    public interface IQBConnection
    {
        string ProcessRequest(string ticket, string inputRequest);
        void OpenConnection(string appID, string appName);
        string[] get_QBXMLVersionsForSession();
        void CloseConnection();
        void EndSession(string ticket);
    }
}
