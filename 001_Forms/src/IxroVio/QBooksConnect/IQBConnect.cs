/*
 * Declares asynchronous calls against an accounting backend. The add calls create checks,
 * customers, invoices and received payments, and ModInvoice modifies an invoice; each of these
 * returns a QBRespTmp. The load calls fetch lists such as accounts, customers, invoices, items,
 * payment methods, payments, tax codes, terms, vendors, loadREP and loadVIA. Some lists come back
 * as string arrays, some as typed lists and some as object lists. Every member returns a Task.
 */
using IxroVio.Data.QBData;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxroVio.QBooksConnect
{
    public interface IQBConnect
    {
        Task<QBRespTmp> AddCheck(QBCheckInfo chk);
        Task<QBRespTmp> AddCustomer(QBCustomerInfo cst);
        Task<QBRespTmp> AddInvoice(InvoiceData inv);
        Task<QBRespTmp> AddReceivePayment(QBReceivePayment qrp);
        Task<List<string>> loadAccountsList();
        Task<List<QBAccounts>> loadAccunts();
        Task<string[]> loadCustomers();
        Task<List<Object>> loadCustomersList();
        Task<List<Object>> loadInvoices(string txId = null);
        Task<List<Object>> loadInvoicesById(string Id = null);
        Task<string[]> loadItems();
        Task<List<QBPaymentMethod>> loadPaymentMethods();
        Task<List<object>> loadPayments();
        Task<List<Object>> loadREP();
        Task<string[]> loadSalesTaxCodes();
        Task<string[]> loadTerms(bool err = false);
        Task<List<object>> loadVendorsList();
        Task<string[]> loadVIA();
        Task<QBRespTmp> ModInvoice(InvoiceData inv);
        Task<List<TaxItemsQBOnline>> loadSalesTaxCodesItems();
    }
}
