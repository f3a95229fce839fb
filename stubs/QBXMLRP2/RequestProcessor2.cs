// Stand-in for QuickBooks Desktop's QBXMLRP2 COM interop (Interop.QBXMLRP2.RequestProcessor2).
// QuickBooks Desktop is a host program that cannot run here. This class opens a session and answers
// each qbXML request with a qbXML response of the same request type and statusCode 0, built from the
// request it was given: <CustomerAddRq><CustomerAdd>...</CustomerAdd></CustomerAddRq> is answered with
// <CustomerAddRs statusCode="0" ...><CustomerRet>...</CustomerRet></CustomerAddRs>.
// Only the members that QBProxyApp's QBConnect calls are here. QBFileMode is not: QBProxyApp compiles the
// first commit's copy (an embedded interop type, [TypeIdentifier], which the compiler does not take from a
// referenced assembly), so BeginSession takes the mode as an Enum.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace Interop.QBXMLRP2
{
    public class RequestProcessor2
    {
        private static readonly string[] versions = { "12.0", "13.0" };
        private string appName;

        // COM exposes this as an indexed property; the stand-in keeps the versions of each open session by ticket.
        public Dictionary<string, string[]> QBXMLVersionsForSession { get; } = new Dictionary<string, string[]>();

        public void OpenConnection(string appID, string appName)
        {
            this.appName = appName;
        }

        public string BeginSession(string qbFileName, Enum reqFileMode)
        {
            if (appName == null)
                throw new InvalidOperationException("OpenConnection must be called before BeginSession.");
            string ticket = Guid.NewGuid().ToString("B");
            QBXMLVersionsForSession[ticket] = versions;
            return ticket;
        }

        public void EndSession(string ticket)
        {
            if (!QBXMLVersionsForSession.Remove(ticket))
                throw new InvalidOperationException("No session is open for ticket " + ticket + ".");
        }

        public void CloseConnection()
        {
            appName = null;
        }

        public string ProcessRequest(string ticket, string inputRequest)
        {
            if (!QBXMLVersionsForSession.ContainsKey(ticket))
                throw new InvalidOperationException("No session is open for ticket " + ticket + ".");

            XmlDocument request = new XmlDocument();
            request.LoadXml(inputRequest);
            XmlNode msgsRq = request.SelectSingleNode("/QBXML/QBXMLMsgsRq");
            if (msgsRq == null)
                throw new XmlException("The request has no QBXML/QBXMLMsgsRq element.");

            XmlDocument response = new XmlDocument();
            response.AppendChild(response.CreateXmlDeclaration("1.0", null, null));
            XmlElement qbxml = response.CreateElement("QBXML");
            XmlElement msgsRs = response.CreateElement("QBXMLMsgsRs");
            response.AppendChild(qbxml);
            qbxml.AppendChild(msgsRs);

            foreach (XmlNode node in msgsRq.ChildNodes)
            {
                XmlElement rq = node as XmlElement;
                if (rq == null || !rq.Name.EndsWith("Rq"))
                    continue;
                string baseName = rq.Name.Substring(0, rq.Name.Length - 2);
                XmlElement rs = response.CreateElement(baseName + "Rs");
                if (rq.HasAttribute("requestID"))
                    rs.SetAttribute("requestID", rq.GetAttribute("requestID"));
                rs.SetAttribute("statusCode", "0");
                rs.SetAttribute("statusSeverity", "Info");
                rs.SetAttribute("statusMessage", "Status OK");

                // The record: CustomerAdd/CustomerMod's fields, or else the request's own fields (a query's filters).
                XmlElement ret = response.CreateElement(Regex.Replace(baseName, "(Add|Mod|Query)$", "") + "Ret");
                XmlNode source = rq.SelectSingleNode(baseName) ?? rq;
                foreach (XmlNode field in source.ChildNodes)
                    ret.AppendChild(response.ImportNode(field, true));
                rs.AppendChild(ret);
                msgsRs.AppendChild(rs);
            }
            return response.OuterXml;
        }
    }
}
