using IxroVio.Data;
using IxroVio.Data.QBData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace IxroVio.QBooksConnect
{
    /// <summary>
    /// QuickBooks Desktop: builds the qbXML requests of the QuickBooks windows, hands them to QBProxyApp
    /// through the connection (QBProxyConnect, the request/response files) and reads the answers into the
    /// records made from the prototypes (QBCustomer, QVendor, QBInvoice, QBInvRow, QBSalesRep, QBCheck, QBCheckLine).
    /// The qbXML version is left as "qb_max_vers": QBProxyApp puts the session's highest version there.
    /// </summary>
    public class QBConnect : IQBConnect
    {
        public delegate void SendMessageBox(string msg);
        public event SendMessageBox sendMessageBox;

        public ErrorInfoData ErrorList = new ErrorInfoData();

        public QBCustomerInfo QBCustomer = new QBCustTmp();
        public IQBVendorInfo QVendor = new QBVendorsTmp();
        public QBInvoiceInfo QBInvoice = new QBInvoiceTmp();
        public InvoiceRows QBInvRow = new QBInvRowTmp();
        public QBSalesRep QBSalesRep = new QBSalesRepTmp();
        public QBCheckInfo QBCheck = new QBCheckTmp();
        public QBCheckLineInfo QBCheckLine = new QBCheckLineTmp();

        private readonly IQBConnection connection = new QBProxyConnect();
        private readonly string qbFile;
        private readonly string appID;
        private readonly string appName;
        private bool opened;

        public QBConnect(string qbFile, string appId = null, string appName = null)
        {
            this.qbFile = qbFile ?? "";
            appID = appId ?? "RenvaRa" + SessionInfo.Instance.login + "1265";
            this.appName = appName ?? "RenvaRa" + SessionInfo.Instance.login;
        }

        public static void ClearFiles()
        {
            QBProxyConnect.ClearFiles();
        }

        public void disconnectFromQB()
        {
            if (!opened)
                return;
            connection.EndSession(qbFile);
            connection.CloseConnection();
            opened = false;
        }

        #region requests

        /// <summary>
        /// Sends one request element (XxxRq) and returns its answer element (XxxRs), null when QuickBooks did not answer
        /// </summary>
        private async Task<XElement> Send(XElement rq, bool showError = true)
        {
            try
            {
                var doc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                    new XProcessingInstruction("qbxml", "version=\"qb_max_vers\""),
                    new XElement("QBXML", new XElement("QBXMLMsgsRq", new XAttribute("onError", "stopOnError"), rq)));
                string xml = doc.Declaration + doc.ToString(SaveOptions.DisableFormatting);
                string answer = await Task.Run(() =>
                {
                    if (!opened)
                    {
                        connection.OpenConnection(appID, appName);
                        opened = true;
                    }
                    return connection.ProcessRequest(qbFile, xml);
                });
                if (string.IsNullOrWhiteSpace(answer) || !answer.TrimStart().StartsWith("<"))
                    throw new Exception("QuickBooks did not answer" + (string.IsNullOrWhiteSpace(answer) ? "" : ": " + answer));
                var rs = XDocument.Parse(answer).Root?.Element("QBXMLMsgsRs")?.Elements().FirstOrDefault();
                if (rs == null)
                    throw new Exception("QuickBooks answer has no response: " + answer);
                if (Status(rs) != 0 && showError)
                    sendMessageBox?.Invoke((string)rs.Attribute("statusMessage"));
                return rs;
            }
            catch (Exception ex)
            {
                ErrorList.Add(DateTime.Now, ex);
                if (showError)
                    sendMessageBox?.Invoke(ex.Message);
                return null;
            }
        }

        private static int Status(XElement rs)
        {
            return int.TryParse((string)rs.Attribute("statusCode"), out int s) ? s : -1;
        }

        private static QBRespTmp Response(XElement rs, string idField)
        {
            if (rs == null)
                return new QBRespTmp() { statusCode = -1, statusSeverity = "Error", statusMessage = "QuickBooks did not answer" };
            var ret = rs.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("Ret"));
            return new QBRespTmp()
            {
                statusCode = Status(rs),
                statusSeverity = (string)rs.Attribute("statusSeverity"),
                statusMessage = (string)rs.Attribute("statusMessage"),
                TxnID = (string)ret?.Element(idField) ?? "",
                RefNumber = (string)ret?.Element("RefNumber") ?? ""
            };
        }

        /// <summary>
        /// The records (XxxRet) of a query's answer
        /// </summary>
        private async Task<List<XElement>> Query(string name, bool showError = true, params object[] filters)
        {
            var rs = await Send(new XElement(name + "QueryRq", filters), showError);
            return rs == null ? new List<XElement>() : rs.Elements().Where(e => e.Name.LocalName.EndsWith("Ret")).ToList();
        }

        private static XElement Ref(string name, string fullName) => string.IsNullOrEmpty(fullName) ? null : new XElement(name, new XElement("FullName", fullName));
        private static XElement RefId(string name, string listId) => string.IsNullOrEmpty(listId) ? null : new XElement(name, new XElement("ListID", listId));
        private static XElement Field(string name, string value) => string.IsNullOrEmpty(value) ? null : new XElement(name, value);
        private static string Val(XElement e, params string[] path)
        {
            foreach (var p in path)
                e = e?.Element(p);
            return (string)e ?? "";
        }

        private static XElement Address(string name, string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Take(5).ToList();
            return new XElement(name, lines.Select((l, i) => new XElement("Addr" + (i + 1), l.Trim())));
        }

        private static string AddressText(XElement addr)
        {
            return addr == null ? "" : string.Join(Environment.NewLine, addr.Elements().Where(e => e.Name.LocalName.StartsWith("Addr")).Select(e => (string)e));
        }

        #endregion

        #region adds

        public async Task<QBRespTmp> AddCustomer(QBCustomerInfo cst)
        {
            var rs = await Send(new XElement("CustomerAddRq", new XElement("CustomerAdd",
                Field("Name", cst.Name), Field("FirstName", cst.FirstName), Field("LastName", cst.LastName),
                Address("BillAddress", cst.BiilAddr), Field("Phone", cst.Phone), Field("Email", cst.Email))), false);
            return Response(rs, "ListID");
        }

        private XElement InvoiceBody(InvoiceData inv, bool mod)
        {
            string line = mod ? "InvoiceLineMod" : "InvoiceLineAdd";
            return new XElement(mod ? "InvoiceMod" : "InvoiceAdd",
                mod ? new XElement("TxnID", inv.TxnID) : null,
                mod ? new XElement("EditSequence", inv.EditSequence) : null,
                Ref("CustomerRef", inv.CustomerFullName),
                Field("TxnDate", inv.InvDate),
                Field("RefNumber", inv.InvNo),
                Address("BillAddress", inv.BillTo),
                Field("PONumber", inv.InvNo),
                Ref("TermsRef", inv.Term),
                RefId("SalesRepRef", inv.REP),
                Ref("ShipMethodRef", inv.VIA),
                inv.NonTax ? null : Ref("ItemSalesTaxRef", WFSettings.Instance.QBSaleTax),
                Field("Memo", inv.Memo),
                Ref("CustomerMsgRef", inv.CustomerMessage),
                inv.NonTax ? Ref("CustomerSalesTaxCodeRef", WFSettings.Instance.QBNonTax) : null,
                Field("ExchangeRate", inv.ExchangeRate),
                inv.Rows.Select(r => new XElement(line,
                    mod ? new XElement("TxnLineID", !string.IsNullOrEmpty(r.TxnID) ? r.TxnID : string.IsNullOrEmpty(r.TxnLineID) ? "-1" : r.TxnLineID) : null,
                    Ref("ItemRef", r.ItemRef),
                    Field("Desc", r.Desc),
                    Field("Quantity", r.Quantity),
                    Field("Rate", r.Rate),
                    Field("Amount", r.Amount),
                    Ref("SalesTaxCodeRef", r.STax),
                    Field("Other1", inv.Other1),
                    Field("Other2", inv.Other2))));
        }

        public async Task<QBRespTmp> AddInvoice(InvoiceData inv)
        {
            return Response(await Send(new XElement("InvoiceAddRq", InvoiceBody(inv, false)), false), "TxnID");
        }

        public async Task<QBRespTmp> ModInvoice(InvoiceData inv)
        {
            return Response(await Send(new XElement("InvoiceModRq", InvoiceBody(inv, true)), false), "TxnID");
        }

        public async Task<QBRespTmp> AddCheck(QBCheckInfo chk)
        {
            var rs = await Send(new XElement("CheckAddRq", new XElement("CheckAdd",
                Ref("AccountRef", chk.Account),
                Ref("PayeeEntityRef", chk.PayeeEntityRef),
                Field("TxnDate", chk.TxnDate),
                Field("Memo", chk.Memo),
                Address("Address", chk.Address),
                chk.Rows.Select(r => new XElement("ItemLineAdd",
                    Ref("ItemRef", r.ItemRef), Field("Desc", r.Desc), Field("Quantity", r.Quantity),
                    Field("Cost", r.Cost), Field("Amount", r.Amount))))), false);
            return Response(rs, "TxnID");
        }

        public async Task<QBRespTmp> AddReceivePayment(QBReceivePayment qrp)
        {
            var ids = qrp.InvoicesIds ?? new List<string>();
            var rs = await Send(new XElement("ReceivePaymentAddRq", new XElement("ReceivePaymentAdd",
                Ref("CustomerRef", qrp.CustomerRefFullName),
                RefId("ARAccountRef", qrp.ARAccountListID),
                Field("TxnDate", qrp.TxnDate),
                Field("RefNumber", qrp.RefNumber),
                Field("TotalAmount", qrp.TotalAmount),
                RefId("PaymentMethodRef", qrp.PaymentMethod?.ListID),
                Field("Memo", qrp.Memo),
                RefId("DepositToAccountRef", qrp.DeposittListID),
                ids.Count == 0 ? new XElement("IsAutoApply", "true") : null,
                ids.Select(id => new XElement("AppliedToTxnAdd", new XElement("TxnID", id), Field("PaymentAmount", qrp.InvAmnt))))), false);
            return Response(rs, "TxnID");
        }

        #endregion

        #region loads

        private InvoiceRows ReadRow(XElement l)
        {
            var row = QBInvRow.QBNew();
            row.TxnLineID = Val(l, "TxnLineID");
            row.TxnID = row.TxnLineID;
            row.ItemRef = Val(l, "ItemRef", "FullName");
            row.Desc = Val(l, "Desc");
            row.Quantity = Val(l, "Quantity");
            row.Rate = Val(l, "Rate");
            row.Price = row.Rate;
            row.Amount = Val(l, "Amount");
            row.STax = Val(l, "SalesTaxCodeRef", "FullName");
            decimal.TryParse(row.Quantity, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out row.DQuantity);
            decimal.TryParse(row.Rate, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out row.DPrice);
            decimal.TryParse(row.Amount, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out row.DAmount);
            return row;
        }

        private List<object> ReadInvoices(List<XElement> rets)
        {
            var list = new List<object>();
            foreach (var r in rets)
            {
                var inv = QBInvoice.QBNew();
                inv.TxnID = Val(r, "TxnID");
                inv.EditSequence = Val(r, "EditSequence");
                inv.RefNumber = Val(r, "RefNumber");
                inv.PONumber = Val(r, "PONumber");
                inv.CustomerName = Val(r, "CustomerRef", "FullName");
                inv.TxnDate = Val(r, "TxnDate");
                inv.REP = Val(r, "SalesRepRef", "ListID");
                inv.REPFName = Val(r, "SalesRepRef", "FullName");
                inv.VIA = Val(r, "ShipMethodRef", "FullName");
                inv.Memo = Val(r, "Memo");
                inv.BalanceRemaining = Val(r, "BalanceRemaining");
                inv.Rows = r.Elements().Where(e => e.Name.LocalName == "InvoiceLineRet").Select(ReadRow).ToList();
                list.Add(inv);
            }
            return list;
        }

        public async Task<List<object>> loadInvoices(string txId = null)
        {
            return ReadInvoices(await Query("Invoice", true, Field("TxnID", txId), new XElement("IncludeLineItems", "true")));
        }

        public async Task<List<object>> loadInvoicesById(string Id = null)
        {
            return ReadInvoices(await Query("Invoice", true, Field("RefNumber", Id), new XElement("IncludeLineItems", "true")));
        }

        public async Task<List<object>> loadCustomersList()
        {
            return (await Query("Customer")).Select(r =>
            {
                var c = QBCustomer.QBNew();
                c.Id = Val(r, "ListID");
                c.Name = Val(r, "FullName") != "" ? Val(r, "FullName") : Val(r, "Name");
                c.FirstName = Val(r, "FirstName");
                c.LastName = Val(r, "LastName");
                c.Phone = Val(r, "Phone");
                c.Email = Val(r, "Email");
                c.BiilAddr = AddressText(r.Element("BillAddress"));
                return (object)c;
            }).ToList();
        }

        public async Task<string[]> loadCustomers()
        {
            return (await loadCustomersList()).Select(c => c.ToString()).ToArray();
        }

        public async Task<List<object>> loadVendorsList()
        {
            return (await Query("Vendor")).Select(r =>
            {
                var v = QVendor.QBNew();
                v.ListID = Val(r, "ListID");
                v.Name = Val(r, "Name");
                v.CompanyName = Val(r, "CompanyName");
                v.Phone = Val(r, "Phone");
                v.AltPhone = Val(r, "AltPhone");
                v.Email = Val(r, "Email");
                v.AccountNumber = Val(r, "AccountNumber");
                return (object)v;
            }).ToList();
        }

        public async Task<List<QBAccounts>> loadAccunts()
        {
            return (await Query("Account")).Select(r => new QBAccounts() { ListID = Val(r, "ListID"), Name = Val(r, "FullName") != "" ? Val(r, "FullName") : Val(r, "Name"), AccountType = Val(r, "AccountType") }).ToList();
        }

        public async Task<List<string>> loadAccountsList()
        {
            return (await loadAccunts()).Select(a => a.Name).ToList();
        }

        public async Task<List<QBPaymentMethod>> loadPaymentMethods()
        {
            return (await Query("PaymentMethod")).Select(r => new QBPaymentMethod()
            {
                ListID = Val(r, "ListID"),
                TimeCreated = Val(r, "TimeCreated"),
                TimeModified = Val(r, "TimeModified"),
                EditSequence = Val(r, "EditSequence"),
                Name = Val(r, "Name"),
                IsActive = Val(r, "IsActive")
            }).ToList();
        }

        public async Task<List<object>> loadPayments()
        {
            return (await Query("ReceivePayment")).Select(r => (object)new QBReceivePayment()
            {
                ListID = Val(r, "TxnID"),
                EditSequence = Val(r, "EditSequence"),
                CustomerRefFullName = Val(r, "CustomerRef", "FullName"),
                ARAccountRefFullName = Val(r, "ARAccountRef", "FullName"),
                TxnDate = Val(r, "TxnDate"),
                RefNumber = Val(r, "RefNumber"),
                TotalAmount = Val(r, "TotalAmount"),
                Memo = Val(r, "Memo")
            }).ToList();
        }

        public async Task<List<object>> loadREP()
        {
            return (await Query("SalesRep")).Select(r =>
            {
                var s = QBSalesRep.QBNew();
                s.TxnID = Val(r, "ListID");
                s.FullName = Val(r, "SalesRepEntityRef", "FullName") != "" ? Val(r, "SalesRepEntityRef", "FullName") : Val(r, "Initial");
                return (object)s;
            }).ToList();
        }

        private async Task<string[]> Names(string query, bool showError = true)
        {
            return (await Query(query, showError)).Select(r => Val(r, "FullName") != "" ? Val(r, "FullName") : Val(r, "Name")).Where(n => n != "").ToArray();
        }

        public Task<string[]> loadItems() => Names("Item");

        public Task<string[]> loadSalesTaxCodes() => Names("SalesTaxCode");

        public Task<string[]> loadTerms(bool err = false) => Names("Terms", err);

        public Task<string[]> loadVIA() => Names("ShipMethod");

        public async Task<List<TaxItemsQBOnline>> loadSalesTaxCodesItems()
        {
            return (await Query("ItemSalesTax")).Select(r => new TaxItemsQBOnline()
            {
                TxnTaxId = Val(r, "ListID"),
                Name = Val(r, "Name"),
                Rates = new List<TaxRateItemQBOnline>()
                {
                    new TaxRateItemQBOnline()
                    {
                        TxnTaxRateId = Val(r, "ListID"),
                        Name = Val(r, "Name"),
                        Rate = double.TryParse(Val(r, "TaxRate"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double rate) ? rate : 0
                    }
                }
            }).ToList();
        }

        #endregion
    }
}
