using IxroVio.Data;
using IxroVio.Data.QBData;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxroVio.QBooksConnect
{
    /// <summary>
    /// QuickBooks Online: the QuickBooks windows' requests as QuickBooks Online API calls (a query, or an
    /// entity posted as JSON), which the server sends on with the company's token (DataReader.SendQBOnlineRequest).
    /// The answers are read into the records made from the prototypes, as QBConnect does for QuickBooks Desktop.
    /// </summary>
    public class QBOnlineConnect : IQBConnect
    {
        public event QBConnect.SendMessageBox sendMessageBox;

        public ErrorInfoData ErrorList = new ErrorInfoData();

        public QBCustomerInfo QBCustomer = new QBCustomers();
        public IQBVendorInfo QVendor = new QBVendors();
        public QBInvoiceInfo QBInvoice = new QBInvoice();
        public InvoiceRows QBInvRow = new QBInvoiceRow();
        public QBSalesRep QBSalesRep = new QBSaleReps();

        #region requests

        /// <summary>
        /// One API call; the answer's JSON, null (and the error kept and shown) when it failed
        /// </summary>
        private async Task<JToken> Send(string url, string method, object body = null, bool showError = true)
        {
            try
            {
                if (body is JObject jo)
                    foreach (var p in jo.Properties().Where(p => p.Value.Type == JTokenType.Null).ToList())
                        p.Remove();
                string raw = body == null ? "" : JsonConvert.SerializeObject(body, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                string answer = await DataReader.SendQBOnlineRequest(raw, url, method);
                if (string.IsNullOrEmpty(answer))
                    throw new Exception("QuickBooks Online did not answer");
                JObject j = JObject.Parse(answer);
                if (JSONHelper.GetString(j["status"]) == "error")
                    throw new Exception(JSONHelper.GetString(j["error"]));
                JToken res = j["result"];
                if (res is JObject o && o["Fault"] != null)
                    throw new Exception(string.Join("; ", o["Fault"]["Error"].Select(e => JSONHelper.GetString(e["Message"]) + " " + JSONHelper.GetString(e["Detail"]))).Trim());
                return res;
            }
            catch (Exception ex)
            {
                ErrorList.Add(DateTime.Now, ex);
                if (showError)
                    sendMessageBox?.Invoke(ex.Message);
                return null;
            }
        }

        private async Task<List<JToken>> Query(string entity, string where = null, bool showError = true)
        {
            string q = "select * from " + entity + (string.IsNullOrEmpty(where) ? "" : " where " + where);
            var res = await Send("query?query=" + Uri.EscapeDataString(q), "GET", null, showError);
            return res?["QueryResponse"]?[entity] is JArray a ? a.ToList() : new List<JToken>();
        }

        private static string Quote(string v) => "'" + (v ?? "").Replace("\\", "\\\\").Replace("'", "\\'") + "'";

        private static QBRespTmp Response(JToken ret, string error = null)
        {
            if (ret == null)
                return new QBRespTmp() { statusCode = -1, statusSeverity = "Error", statusMessage = error ?? "QuickBooks Online did not answer" };
            return new QBRespTmp()
            {
                statusCode = 0,
                statusSeverity = "Info",
                statusMessage = "",
                TxnID = JSONHelper.GetString(ret["Id"]),
                RefNumber = JSONHelper.GetString(ret["DocNumber"])
            };
        }

        private async Task<QBRespTmp> Post(string entity, object body)
        {
            var res = await Send(entity.ToLower(), "POST", body, false);
            return Response(res?[entity], ErrorList.ErrorList.LastOrDefault()?.Values.FirstOrDefault()?.Message);
        }

        private async Task<string> IdOf(string entity, string field, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            var r = (await Query(entity, field + " = " + Quote(name), false)).FirstOrDefault();
            return r == null ? null : JSONHelper.GetString(r["Id"]);
        }

        private static JObject RefObj(string id, string name = null) => id == null ? null : new JObject() { ["value"] = id, ["name"] = name };

        private static BillAddr Address(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var l = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
            return new BillAddr() { Line1 = l.ElementAtOrDefault(0), Line2 = l.ElementAtOrDefault(1), Line3 = l.ElementAtOrDefault(2), Line4 = l.ElementAtOrDefault(3) };
        }

        private static string AddressText(JToken a)
        {
            if (a == null)
                return "";
            return string.Join(Environment.NewLine, new[] { "Line1", "Line2", "Line3", "Line4", "City" }.Select(f => JSONHelper.GetString(a[f])).Where(s => s != ""));
        }

        private static double Num(string s)
        {
            return double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : 0;
        }

        #endregion

        #region adds

        public async Task<QBRespTmp> AddCustomer(QBCustomerInfo cst)
        {
            var body = new JObject()
            {
                ["DisplayName"] = (cst.Name ?? "").Trim().Replace(" ", ", "),
                ["GivenName"] = cst.FirstName,
                ["FamilyName"] = cst.LastName,
                ["PrimaryPhone"] = string.IsNullOrEmpty(cst.Phone) ? null : new JObject() { ["FreeFormNumber"] = cst.Phone },
                ["PrimaryEmailAddr"] = string.IsNullOrEmpty(cst.Email) ? null : new JObject() { ["Address"] = cst.Email },
                ["BillAddr"] = Address(cst.BiilAddr) == null ? null : JObject.FromObject(Address(cst.BiilAddr))
            };
            return await Post("Customer", body);
        }

        /// <summary>
        /// The customer with this display name, an empty one when QuickBooks Online has none
        /// </summary>
        public async Task<QBCustomerInfo> loadCustomersByName(string name)
        {
            var r = (await Query("Customer", "DisplayName = " + Quote(name), false)).FirstOrDefault();
            return r == null ? QBCustomer.QBNew() : ReadCustomer(r);
        }

        private async Task<QBOnlineInvoice> InvoiceBody(InvoiceData inv, string customerId)
        {
            var items = await Query("Item");
            var tax = inv.QBOnlineTaxItem as TaxItemsQBOnline;
            var body = new QBOnlineInvoice()
            {
                Id = string.IsNullOrEmpty(inv.TxnID) ? null : inv.TxnID,
                SyncToken = string.IsNullOrEmpty(inv.TxnID) ? null : inv.EditSequence,
                CustomerRef = new CustomerRef() { value = customerId, name = inv.CustomerFullName },
                TxnDate = inv.InvDate,
                DocNumber = WFSettings.Instance.QBOnlineSetDocNo && !string.IsNullOrEmpty(inv.InvNo) ? inv.InvNo : null,
                BillAddr = Address(inv.BillTo),
                CustomerMemo = string.IsNullOrEmpty(inv.Memo) ? null : new CustomerMemo() { value = inv.Memo },
                SalesTermRef = string.IsNullOrEmpty(inv.Term) ? null : new SalesTermRef() { value = await IdOf("Term", "Name", inv.Term) },
                TxnTaxDetail = tax == null || inv.NonTax ? null : new TxnTaxDetail() { TxnTaxCodeRef = new TxnTaxCodeRef() { value = tax.TxnTaxId } },
                CustomField = new[] { inv.Other1, inv.Other2, inv.Other3 }.Select((v, i) => new CustomField() { DefinitionId = (i + 1).ToString(), StringValue = v, Type = "StringType" })
                    .Where(c => !string.IsNullOrEmpty(c.StringValue)).ToList(),
                Line = new List<QBInvLine>()
            };
            int n = 1;
            foreach (var r in inv.Rows.Where(r => !string.IsNullOrEmpty(r.ItemRef)))
            {
                var item = items.FirstOrDefault(i => JSONHelper.GetString(i["Name"]) == r.ItemRef || JSONHelper.GetString(i["FullyQualifiedName"]) == r.ItemRef);
                double qty = Num(r.Quantity), rate = Num(r.Rate);
                body.Line.Add(new QBInvLine()
                {
                    LineNum = n++,
                    Description = r.Desc,
                    DetailType = "SalesItemLineDetail",
                    Amount = Math.Round(qty * rate, 2),
                    Id = !string.IsNullOrEmpty(r.TxnID) && r.TxnID != "-1" ? r.TxnID : null,
                    SalesItemLineDetail = new SalesItemLineDetail()
                    {
                        ItemRef = new ItemRef() { name = r.ItemRef, value = item == null ? null : JSONHelper.GetString(item["Id"]) },
                        Qty = (decimal)qty,
                        UnitPrice = rate,
                        TaxCodeRef = new TaxCodeRefItem() { value = inv.NonTax || (r.STax ?? "").ToUpper().Contains("NON") ? "NON" : "TAX" }
                    }
                });
            }
            return body;
        }

        public Task<QBRespTmp> AddInvoice(InvoiceData inv) => AddInvoice(inv, null);

        public async Task<QBRespTmp> AddInvoice(InvoiceData inv, string customerId)
        {
            if (string.IsNullOrEmpty(customerId))
                customerId = await IdOf("Customer", "DisplayName", inv.CustomerFullName);
            return await Post("Invoice", await InvoiceBody(inv, customerId));
        }

        public async Task<QBRespTmp> ModInvoice(InvoiceData inv)
        {
            var old = (await Query("Invoice", "Id = " + Quote(inv.TxnID))).FirstOrDefault();
            if (old == null)
                return Response(null, "Invoice " + inv.TxnID + " not found");
            return await Post("Invoice", await InvoiceBody(inv, JSONHelper.GetString(old["CustomerRef"]["value"])));
        }

        public async Task<QBRespTmp> AddCheck(QBCheckInfo chk)
        {
            var items = await Query("Item");
            var body = new JObject()
            {
                ["PaymentType"] = "Check",
                ["AccountRef"] = RefObj(await IdOf("Account", "Name", chk.Account), chk.Account),
                ["EntityRef"] = RefObj(await IdOf("Vendor", "DisplayName", chk.PayeeEntityRef), chk.PayeeEntityRef),
                ["TxnDate"] = chk.TxnDate,
                ["PrivateNote"] = chk.Memo,
                ["Line"] = new JArray(chk.Rows.Select(r => new JObject()
                {
                    ["DetailType"] = "ItemBasedExpenseLineDetail",
                    ["Amount"] = Math.Round(Num(r.Quantity) * Num(r.Cost), 2),
                    ["Description"] = r.Desc,
                    ["ItemBasedExpenseLineDetail"] = new JObject()
                    {
                        ["ItemRef"] = RefObj(JSONHelper.GetString(items.FirstOrDefault(i => JSONHelper.GetString(i["Name"]) == r.ItemRef)?["Id"]), r.ItemRef),
                        ["Qty"] = Num(r.Quantity),
                        ["UnitPrice"] = Num(r.Cost)
                    }
                }))
            };
            return await Post("Purchase", body);
        }

        public async Task<QBRespTmp> AddReceivePayment(QBReceivePayment qrp)
        {
            var ids = qrp.InvoicesIds ?? new List<string>();
            string customerId = null;
            if (ids.Count > 0)
            {
                var inv = (await Query("Invoice", "Id = " + Quote(ids[0]), false)).FirstOrDefault();
                customerId = inv == null ? null : JSONHelper.GetString(inv["CustomerRef"]["value"]);
            }
            customerId = customerId ?? await IdOf("Customer", "DisplayName", qrp.CustomerRefFullName);
            var body = new JObject()
            {
                ["CustomerRef"] = RefObj(customerId, qrp.CustomerRefFullName),
                ["TotalAmt"] = Num(qrp.TotalAmount),
                ["TxnDate"] = qrp.TxnDate,
                ["PaymentRefNum"] = qrp.RefNumber,
                ["PrivateNote"] = qrp.Memo,
                ["PaymentMethodRef"] = RefObj(qrp.PaymentMethod?.ListID),
                ["DepositToAccountRef"] = RefObj(string.IsNullOrEmpty(qrp.DeposittListID) ? null : qrp.DeposittListID),
                ["ARAccountRef"] = RefObj(string.IsNullOrEmpty(qrp.ARAccountListID) ? null : qrp.ARAccountListID),
                ["Line"] = new JArray(ids.Select(id => new JObject()
                {
                    ["Amount"] = Num(qrp.InvAmnt),
                    ["LinkedTxn"] = new JArray(new JObject() { ["TxnId"] = id, ["TxnType"] = "Invoice" })
                }))
            };
            return await Post("Payment", body);
        }

        #endregion

        #region loads

        private QBCustomerInfo ReadCustomer(JToken r)
        {
            var c = QBCustomer.QBNew();
            c.Id = JSONHelper.GetString(r["Id"]);
            c.Name = JSONHelper.GetString(r["DisplayName"]);
            c.FirstName = JSONHelper.GetString(r["GivenName"]);
            c.LastName = JSONHelper.GetString(r["FamilyName"]);
            c.Phone = JSONHelper.GetString(r["PrimaryPhone"]?["FreeFormNumber"]);
            c.Email = JSONHelper.GetString(r["PrimaryEmailAddr"]?["Address"]);
            c.BiilAddr = AddressText(r["BillAddr"]);
            return c;
        }

        private List<object> ReadInvoices(List<JToken> list)
        {
            var res = new List<object>();
            foreach (var j in list)
            {
                var o = j.ToObject<QBOnlineInvoice>();
                var inv = QBInvoice.QBNew();
                inv.TxnID = o.Id;
                inv.EditSequence = o.SyncToken;
                inv.RefNumber = o.DocNumber;
                inv.CustomerName = o.CustomerRef?.name;
                inv.TxnDate = o.TxnDate;
                inv.BalanceRemaining = o.Balance.ToString("F2");
                inv.Memo = o.CustomerMemo?.value;
                inv.PONumber = o.CustomField?.FirstOrDefault(c => c.DefinitionId == "3")?.StringValue ?? "";
                foreach (var l in (o.Line ?? new List<QBInvLine>()).Where(l => l.SalesItemLineDetail != null))
                {
                    var row = QBInvRow.QBNew();
                    row.TxnLineID = l.Id;
                    row.TxnID = l.Id;
                    row.ItemRef = l.SalesItemLineDetail.ItemRef?.name ?? "";
                    row.Desc = l.Description;
                    row.DQuantity = l.SalesItemLineDetail.Qty;
                    row.DPrice = (decimal)l.SalesItemLineDetail.UnitPrice;
                    row.DAmount = (decimal)l.Amount;
                    row.Quantity = row.DQuantity.ToString();
                    row.Rate = row.Price = row.DPrice.ToString();
                    row.Amount = row.DAmount.ToString();
                    row.STax = l.SalesItemLineDetail.TaxCodeRef?.value;
                    inv.Rows.Add(row);
                }
                res.Add(inv);
            }
            return res;
        }

        public async Task<List<object>> loadInvoices(string txId = null)
        {
            return ReadInvoices(await Query("Invoice", string.IsNullOrEmpty(txId) ? null : "Id = " + Quote(txId)));
        }

        public async Task<List<object>> loadInvoicesById(string Id = null)
        {
            return ReadInvoices(await Query("Invoice", string.IsNullOrEmpty(Id) ? null : "DocNumber = " + Quote(Id)));
        }

        public async Task<List<object>> loadCustomersList()
        {
            return (await Query("Customer")).Select(r => (object)ReadCustomer(r)).ToList();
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
                v.ListID = JSONHelper.GetString(r["Id"]);
                v.Name = JSONHelper.GetString(r["DisplayName"]);
                v.CompanyName = JSONHelper.GetString(r["CompanyName"]);
                v.Phone = JSONHelper.GetString(r["PrimaryPhone"]?["FreeFormNumber"]);
                v.AltPhone = JSONHelper.GetString(r["AlternatePhone"]?["FreeFormNumber"]);
                v.Email = JSONHelper.GetString(r["PrimaryEmailAddr"]?["Address"]);
                v.AccountNumber = JSONHelper.GetString(r["AcctNum"]);
                return (object)v;
            }).ToList();
        }

        public async Task<List<QBAccounts>> loadAccunts()
        {
            return (await Query("Account")).Select(r => new QBAccounts() { ListID = JSONHelper.GetString(r["Id"]), Name = JSONHelper.GetString(r["Name"]), AccountType = JSONHelper.GetString(r["AccountType"]) }).ToList();
        }

        public async Task<List<string>> loadAccountsList()
        {
            return (await loadAccunts()).Select(a => a.Name).ToList();
        }

        public async Task<List<QBPaymentMethod>> loadPaymentMethods()
        {
            return (await Query("PaymentMethod")).Select(r => new QBPaymentMethod()
            {
                ListID = JSONHelper.GetString(r["Id"]),
                Name = JSONHelper.GetString(r["Name"]),
                EditSequence = JSONHelper.GetString(r["SyncToken"]),
                IsActive = JSONHelper.GetString(r["Active"]),
                TimeCreated = JSONHelper.GetString(r["MetaData"]?["CreateTime"]),
                TimeModified = JSONHelper.GetString(r["MetaData"]?["LastUpdatedTime"])
            }).ToList();
        }

        public async Task<List<object>> loadPayments()
        {
            return (await Query("Payment")).Select(r => (object)new QBReceivePayment()
            {
                ListID = JSONHelper.GetString(r["Id"]),
                EditSequence = JSONHelper.GetString(r["SyncToken"]),
                CustomerRefFullName = JSONHelper.GetString(r["CustomerRef"]?["name"]),
                TxnDate = JSONHelper.GetString(r["TxnDate"]),
                RefNumber = JSONHelper.GetString(r["PaymentRefNum"]),
                TotalAmount = JSONHelper.GetString(r["TotalAmt"]),
                Memo = JSONHelper.GetString(r["PrivateNote"])
            }).ToList();
        }

        /// <summary>
        /// QuickBooks Online has no sales reps list: the company's employees stand for them
        /// </summary>
        public async Task<List<object>> loadREP()
        {
            return (await Query("Employee")).Select(r =>
            {
                var s = QBSalesRep.QBNew();
                s.TxnID = JSONHelper.GetString(r["Id"]);
                s.FullName = JSONHelper.GetString(r["DisplayName"]);
                return (object)s;
            }).ToList();
        }

        private async Task<string[]> Names(string entity, bool showError = true)
        {
            return (await Query(entity, null, showError)).Select(r => JSONHelper.GetString(r["Name"])).Where(n => n != "").ToArray();
        }

        public Task<string[]> loadItems() => Names("Item");

        public Task<string[]> loadSalesTaxCodes() => Names("TaxCode");

        public Task<string[]> loadTerms(bool err = false) => Names("Term", err);

        /// <summary>
        /// QuickBooks Online keeps no list of ship methods (an invoice's ShipMethodRef is free text): none to choose
        /// </summary>
        public Task<string[]> loadVIA() => Task.FromResult(new string[0]);

        public async Task<List<TaxItemsQBOnline>> loadSalesTaxCodesItems()
        {
            var rates = await Query("TaxRate");
            return (await Query("TaxCode")).Select(c => new TaxItemsQBOnline()
            {
                TxnTaxId = JSONHelper.GetString(c["Id"]),
                Name = JSONHelper.GetString(c["Name"]),
                Rates = (c["SalesTaxRateList"]?["TaxRateDetail"] as JArray ?? new JArray()).Select(d =>
                {
                    string id = JSONHelper.GetString(d["TaxRateRef"]?["value"]);
                    var rate = rates.FirstOrDefault(r => JSONHelper.GetString(r["Id"]) == id);
                    return new TaxRateItemQBOnline() { TxnTaxRateId = id, Name = JSONHelper.GetString(rate?["Name"]), Rate = Num(JSONHelper.GetString(rate?["RateValue"])) };
                }).ToList()
            }).ToList();
        }

        #endregion
    }
}
