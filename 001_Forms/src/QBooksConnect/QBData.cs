using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxroVio.Data;
using IxroVio.Data.QBData;

namespace IxroVio.QBooksConnect
{
    /// <summary>
    /// Invoice values are kept as strings and converted only where they are used, as in GetTotal.
    /// Subclasses supply QBnew to create an instance of their own type.
    /// </summary>
    public abstract class InvoiceData
    {
        public string CustomerFullName;
        public string Other1;
        public string Other2;
        public string Other3 { get; set; } = "";
        public string TxnID;
        public string InvDate;
        public string EditSequence;
        public string InvNo;
        public string BillTo;
        public string VIA;
        public string REP;
        public string Memo;
        public string Term;
        public string ExchangeRate;
        public string CustomerMessage;
        public List<InvoiceRows> Rows;

        public object QBOnlineTaxItem { get; set; }
        public bool NonTax { get; set; } = false;

        public abstract InvoiceData QBnew();
        /// <summary>
        /// Sets the identifying and text fields to "" so callers can compare or concatenate them
        /// without null checks. Other1, Other2, EditSequence, VIA, REP and Memo are not set here
        /// and start as null. Rows starts as an empty list, so GetTotal and GetTotalTax return 0 on
        /// a new instance.
        /// </summary>
        protected InvoiceData()
        {
            TxnID = "";
            CustomerFullName = "";
            InvDate = "";
            InvNo = "";            
            NonTax = false;
            BillTo = "";
            Term = "";
            ExchangeRate = "";
            CustomerMessage = "";
            Rows = new List<InvoiceRows>();
        }
        /// <summary>
        /// Builds a yyyy-MM-dd string by hand, so the result does not depend on culture. Month and
        /// day are padded to two digits: month 3 and day 5 give "03" and "05". The year is not
        /// padded, so a year below 1000 gives fewer than four digits.
        /// </summary>
        public void SetDate(DateTime dt)
        {
            string y = dt.Year.ToString();
            string m = dt.Month.ToString();
            if (m.Length < 2) { m = "0" + m; }
            string d = dt.Day.ToString();
            if (d.Length < 2) { d = "0" + d; }
            InvDate = y + "-" + m + "-" + d;
        }

        /// <summary>
        /// Sums Rate times Quantity over every row. The Price, Amount and decimal fields are not
        /// used. A Rate or Quantity that double.TryParse cannot read counts as 0, so a row with bad
        /// text adds nothing instead of failing. Parsing follows the current culture. For example,
        /// Rate "12.5" and Quantity "4" add 50. A null Rows throws.
        /// </summary>
        public double GetTotal()
        {
            double total = 0;
            foreach (InvoiceRows item in Rows)
            {
                double.TryParse(item.Rate, out var amnt);
                double.TryParse(item.Quantity, out var quanity);
                total += amnt * quanity;
            }
            return total;
        }
        /// <summary>
        /// Like GetTotal, but it skips rows whose STax equals WFSettings.Instance.QBNonTax. The
        /// comparison is exact and case-sensitive, so any other code, including a null STax when
        /// the setting is not null, counts the row as taxable.
        /// </summary>
        public double GetTotalTax()
        {
            double total = 0;
            foreach (InvoiceRows item in Rows)
            {
                if (item.STax != WFSettings.Instance.QBNonTax)
                {
                    double.TryParse(item.Rate, out var amnt);
                    double.TryParse(item.Quantity, out var quanity);
                    total += amnt * quanity;
                }                
            }
            return total;
        }
    }

    public abstract class QBCustomerInfo
    {
        public string Name;
        public string Phone;
        public string FirstName;
        public string LastName;
        public string BiilAddr;
        public string Email;
        public string Id;

        public abstract QBCustomerInfo QBNew();
        protected QBCustomerInfo() {  }

        public override string ToString()
        {
            // Returns Name unchanged, so this can be null. QBSalesRep.ToString, by contrast,
            // returns "".
            return Name;
        }
    }

    /// <summary>
    /// BalanceRemaining starts as "" and Rows starts as an empty list. The other string fields
    /// start as null until they are filled in.
    /// </summary>
    public abstract class QBInvoiceInfo
    {
        public string RefNumber;
        public string PONumber;
        public string EditSequence;
        public string TxnID;        
        public string VIA;
        public string REP;
        public string Memo;
        public string CustomerName;
        public string TxnDate { get; internal set; }
        public string REPFName { get; internal set; }
        public string BalanceRemaining = "";

        public List<InvoiceRows> Rows = new List<InvoiceRows>();

        protected QBInvoiceInfo() { }
        public abstract QBInvoiceInfo QBNew();
    }

    /// <summary>
    /// A line keeps both string fields (Quantity, Price, Amount, Rate) and decimal fields
    /// (DQuantity, DPrice, DAmount). Nothing here keeps the two forms in step, and the invoice
    /// totals read only the strings Rate and Quantity.
    /// </summary>
    public abstract class InvoiceRows
    {
        public string TxnLineID;
        public string Desc;
        public string Quantity;
        public string Price;
        public string Amount;
        public decimal DQuantity;
        public decimal DPrice;
        public decimal DAmount;
        
        public string ItemRef;
        public string STax;
        public string TxnID;
        public string Rate;
        protected InvoiceRows() { }

        public abstract InvoiceRows QBNew();

    }


    /// <summary>
    /// Holds the status of one request's result. TxnID is the identifier the result refers to.
    /// QBRespTmp adds RefNumber and starts it as "".
    /// </summary>
    public abstract class QBResponse
    {
        public int statusCode { get; set; }
        public string statusSeverity { get; set; }
        public string statusMessage { get; set; }
        public string TxnID { get; set; }

        protected QBResponse() { }
    }
    /// <summary>
    /// Data model representing a QuickBooks vendor entity
    /// </summary>
    public abstract class IQBVendorInfo
    {
        /// <summary>
        /// Creates a new instance of an IQBVendorInfo object
        /// </summary>
        /// <returns>A new IQBVendorInfo instance</returns>
        public abstract IQBVendorInfo QBNew();
        
        /// <summary>
        /// Gets or sets the QuickBooks unique identifier for the vendor
        /// </summary>
        public string ListID { get; set; }
        
        /// <summary>
        /// Gets or sets the display name of the vendor in QuickBooks
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Gets or sets the company name of the vendor
        /// </summary>
        public string CompanyName { get; set; }
        
        /// <summary>
        /// Gets or sets the primary phone number of the vendor
        /// </summary>
        public string Phone { get; set; }
        
        /// <summary>
        /// Gets or sets the alternative phone number of the vendor
        /// </summary>
        public string AltPhone { get; set; }
        
        /// <summary>
        /// Gets or sets the email address of the vendor
        /// </summary>
        public string Email { get; set; }
        
        /// <summary>
        /// Gets or sets the account number of the vendor in QuickBooks
        /// </summary>
        public string AccountNumber { get; set; }

        /// <summary>
        /// Protected constructor for the IQBVendorInfo class
        /// </summary>
        protected IQBVendorInfo() { }
    }

    /// <summary>
    /// Data model representing a QuickBooks account entity
    /// </summary>
    public abstract class IQBAccounts
    {
        /// <summary>
        /// Creates a new instance of an IQBAccounts object
        /// </summary>
        /// <returns>A new IQBAccounts instance</returns>
        public abstract IQBAccounts QBNew();
        
        /// <summary>
        /// Gets or sets the QuickBooks unique identifier for the account
        /// </summary>
        public string ListID { get; set; }
        
        /// <summary>
        /// Gets or sets the name of the account in QuickBooks
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Gets or sets the account type
        /// </summary>
        public string AccountType { get; set; }

        /// <summary>
        /// Protected constructor for the IQBAccounts class
        /// </summary>
        protected IQBAccounts() { }
    }

    /// <summary>
    /// Data model representing a QuickBooks payment method entity
    /// </summary>
    public abstract class IQBPaymentMethod
    {
        /// <summary>
        /// Creates a new instance of an IQBPaymentMethod object
        /// </summary>
        /// <returns>A new IQBPaymentMethod instance</returns>
        public abstract IQBPaymentMethod QBNew();
        
        /// <summary>
        /// Gets or sets the QuickBooks unique identifier for the payment method
        /// </summary>
        public string ListID { get; set; }
        
        /// <summary>
        /// Gets or sets the timestamp when the payment method was created
        /// </summary>
        public string TimeCreated { get; set; }
        
        /// <summary>
        /// Gets or sets the timestamp when the payment method was last modified
        /// </summary>
        public string TimeModified { get; set; }
        
        /// <summary>
        /// Gets or sets the edit sequence identifier for the payment method
        /// </summary>
        public string EditSequence { get; set; }
        
        /// <summary>
        /// Gets or sets the name of the payment method
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Gets or sets the active status of the payment method
        /// </summary>
        public string IsActive { get; set; }

        /// <summary>
        /// Protected constructor for the IQBPaymentMethod class
        /// </summary>
        protected IQBPaymentMethod() { }
    }

    /// <summary>
    /// Data model representing a transaction that is applied to a payment
    /// </summary>
    public abstract class IQBAppliedToTxn
    {
        /// <summary>
        /// Creates a new instance of an IQBAppliedToTxn object
        /// </summary>
        /// <returns>A new IQBAppliedToTxn instance</returns>
        public abstract IQBAppliedToTxn QBNew();
        
        /// <summary>
        /// Gets or sets the QuickBooks unique identifier for the transaction
        /// </summary>
        public string TxnID { get; set; }
        
        /// <summary>
        /// Gets or sets the payment amount applied to this transaction
        /// </summary>
        public string PaymentAmount { get; set; }
        
        /// <summary>
        /// Gets or sets the discount amount applied to this transaction
        /// </summary>
        public string DiscountAmount { get; set; }
        
        /// <summary>
        /// Gets or sets the account full name for the discount
        /// </summary>
        public string DiscountAccountFullName { get; set; }
        
        /// <summary>
        /// Gets or sets the class full name for the discount
        /// </summary>
        public string DiscountClassFullName { get; set; }
        
        /// <summary>
        /// Gets or sets the reference number of the transaction
        /// </summary>
        public string RefNumber { get; set; }
        
        /// <summary>
        /// Gets or sets the total amount of the transaction
        /// </summary>
        public string TotalAmount { get; set; }

        /// <summary>
        /// Protected constructor for the IQBAppliedToTxn class
        /// </summary>
        protected IQBAppliedToTxn() { }
    }

    /// <summary>
    /// Data model representing a QuickBooks ReceivePayment entity
    /// </summary>
    public abstract class IQBReceivePayment
    {
        /// <summary>
        /// Creates a new instance of an IQBReceivePayment object
        /// </summary>
        /// <returns>A new IQBReceivePayment instance</returns>
        public abstract IQBReceivePayment QBNew();
        
        /// <summary>
        /// Gets or sets the QuickBooks unique identifier for the payment
        /// </summary>
        public string ListID { get; set; }
        
        /// <summary>
        /// Gets the deposit account name
        /// </summary>
        public string DepositName { get; internal set; }
        
        /// <summary>
        /// Gets the deposit account list ID
        /// </summary>
        public string DeposittListID { get; internal set; }
        
        /// <summary>
        /// Gets the accounts receivable account list ID
        /// </summary>
        public string ARAccountListID { get; internal set; }
        
        /// <summary>
        /// Gets or sets the customer full name reference
        /// </summary>
        public string CustomerRefFullName { get; set; }
        
        /// <summary>
        /// Gets or sets the accounts receivable account reference full name
        /// </summary>
        public string ARAccountRefFullName { get; set; }
        
        /// <summary>
        /// Gets or sets the edit sequence identifier for the payment
        /// </summary>
        public string EditSequence { get; set; }
        
        /// <summary>
        /// Gets or sets the transaction date of the payment
        /// </summary>
        public string TxnDate { get; set; }
        
        /// <summary>
        /// Gets or sets the reference number of the payment
        /// </summary>
        public string RefNumber { get; set; }
        
        /// <summary>
        /// Gets or sets the total amount of the payment
        /// </summary>
        public string TotalAmount { get; set; }
        
        /// <summary>
        /// Gets or sets the invoice amount
        /// </summary>
        public string InvAmnt { get; set; }
        
        /// <summary>
        /// Gets or sets the payment method used for the payment
        /// </summary>
        public IQBPaymentMethod PaymentMethod { get; set; }
        
        /// <summary>
        /// Gets or sets the memo associated with the payment
        /// </summary>
        public string Memo { get; set; }
        
        /// <summary>
        /// Gets or sets whether the payment is automatically applied
        /// </summary>
        public string IsAutoApply { get; set; }
        
        /// <summary>
        /// Gets or sets the external GUID for the payment
        /// </summary>
        public string ExternalGUID { get; set; }
        
        /// <summary>
        /// Gets or sets the list of transactions that this payment is applied to
        /// </summary>
        public List<IQBAppliedToTxn> AppliedToTxns { get; set; }
        
        /// <summary>
        /// Gets or sets the list of invoice IDs associated with this payment
        /// </summary>
        public List<string> InvoicesIds { get; set; }
        
        /// <summary>
        /// Gets or sets the list of additional return elements to include
        /// </summary>
        public List<string> IncludeRetElement { get; set; }
        
        /// <summary>
        /// Protected constructor for the IQBReceivePayment class
        /// </summary>
        protected IQBReceivePayment() { }
    }

    /// <summary>
    /// Data model representing check information for QuickBooks integration
    /// </summary>
    public abstract class QBCheckInfo
    {
        /// <summary>
        /// Gets or sets the payee entity reference
        /// </summary>
        public string PayeeEntityRef;
        
        /// <summary>
        /// Gets or sets the transaction date
        /// </summary>
        public string TxnDate;
        
        /// <summary>
        /// Gets or sets the check address
        /// </summary>
        public string Address;
        
        /// <summary>
        /// Gets or sets the account for the check
        /// </summary>
        public string Account;
        
        /// <summary>
        /// Gets or sets the memo for the check
        /// </summary>
        public string Memo;
        
        /// <summary>
        /// Gets or sets the check line items
        /// </summary>
        public List<QBCheckLineInfo> Rows = new List<QBCheckLineInfo>();
        
        /// <summary>
        /// Creates a new instance of a QBCheckInfo object
        /// </summary>
        /// <returns>A new QBCheckInfo instance</returns>
        public abstract QBCheckInfo QBNew();
        
        /// <summary>
        /// Sets the transaction date using a DateTime object
        /// </summary>
        /// <param name="dt">The date to set</param>
        public void SetDate(DateTime dt)
        {
            // Same format and padding as InvoiceData.SetDate, but the result goes to TxnDate.
            string y = dt.Year.ToString();
            string m = dt.Month.ToString();
            if (m.Length < 2) { m = "0" + m; }
            string d = dt.Day.ToString();
            if (d.Length < 2) { d = "0" + d; }
            TxnDate = y + "-" + m + "-" + d;
        }
    }

    /// <summary>
    /// Data model representing a check line item for QuickBooks integration
    /// </summary>
    public abstract class QBCheckLineInfo
    {
        /// <summary>
        /// Gets or sets the item reference
        /// </summary>
        public string ItemRef;
        
        /// <summary>
        /// Gets or sets the amount for the line item
        /// </summary>
        public string Amount;
        
        /// <summary>
        /// Gets or sets the description for the line item
        /// </summary>
        public string Desc;
        
        /// <summary>
        /// Gets or sets the quantity for the line item
        /// </summary>
        public string Quantity;
        
        /// <summary>
        /// Gets or sets the cost for the line item
        /// </summary>
        public string Cost;
        
        /// <summary>
        /// Creates a new instance of a QBCheckLineInfo object
        /// </summary>
        /// <returns>A new QBCheckLineInfo instance</returns>
        public abstract QBCheckLineInfo QBNew();
    }

    /// <summary>
    /// Data model representing a sales representative in QuickBooks
    /// </summary>
    public abstract class QBSalesRep
    {
        /// <summary>
        /// Gets or sets the full name of the sales representative
        /// </summary>
        public string FullName { get; set; }
        
        /// <summary>
        /// Gets or sets the transaction ID of the sales representative
        /// </summary>
        public string TxnID { get; set; }

        /// <summary>
        /// Creates a new instance of a QBSalesRep object
        /// </summary>
        /// <returns>A new QBSalesRep instance</returns>
        public abstract QBSalesRep QBNew();
        
        /// <summary>
        /// Returns the string representation of the sales representative
        /// </summary>
        /// <returns>The full name of the sales representative, or an empty string if null</returns>
        public override string ToString()
        {
            // Returns "" in place of null, so anything that displays the rep always gets a string.
            return FullName == null ? "" : FullName;
        }
    }

    #region Tmp Classes

    /// <summary>
    /// Concrete implementation of QBCheckLineInfo
    /// </summary>
    public class QBCheckLineTmp : QBCheckLineInfo
    {
        /// <summary>
        /// Creates a new instance of a QBCheckLineTmp object
        /// </summary>
        /// <returns>A new QBCheckLineTmp instance</returns>
        public override QBCheckLineInfo QBNew() => new QBCheckLineTmp();
    }

    /// <summary>
    /// Concrete implementation of QBCheckInfo
    /// </summary>
    public class QBCheckTmp : QBCheckInfo
    {
        /// <summary>
        /// Gets or sets the specific check line items
        /// </summary>
        public new List<QBCheckLineTmp> Rows = new List<QBCheckLineTmp>();

        /// <summary>
        /// Creates a new instance of a QBCheckTmp object
        /// </summary>
        /// <returns>A new QBCheckTmp instance</returns>
        public override QBCheckInfo QBNew() => new QBCheckTmp();
    }

    /// <summary>
    /// Concrete implementation of IQBVendorInfo
    /// </summary>
    public class QBVendorsTmp : IQBVendorInfo
    {
        /// <summary>
        /// Creates a new instance of a QBVendorsTmp object
        /// </summary>
        /// <returns>A new QBVendorsTmp instance</returns>
        public override IQBVendorInfo QBNew() => new QBVendorsTmp();
    }

    /// <summary>
    /// Concrete implementation of QBResponse
    /// </summary>
    public class QBRespTmp : QBResponse
    {
        /// <summary>
        /// Gets or sets the reference number
        /// </summary>
        public string RefNumber { get; set; } = "";
    }

    /// <summary>
    /// Concrete implementation of InvoiceRows
    /// </summary>
    public class QBInvRowTmp : InvoiceRows
    {
        /// <summary>
        /// Creates a new instance of a QBInvRowTmp object
        /// </summary>
        /// <returns>A new QBInvRowTmp instance</returns>
        public override InvoiceRows QBNew() => new QBInvRowTmp();
    }

    /// <summary>
    /// Concrete implementation of QBInvoiceInfo
    /// </summary>
    public class QBInvoiceTmp : QBInvoiceInfo
    {
        /// <summary>
        /// Parses a QBInvoice object into a QBInvoiceTmp object
        /// </summary>
        /// <param name="qbi">The QBInvoice object to parse</param>
        /// <returns>A new QBInvoiceTmp instance populated with data from the source</returns>
        public static QBInvoiceTmp Parse(QBInvoice qbi)
        {
            // Copies only TxnID, CustomerName, Rows and BalanceRemaining; every other field stays
            // at its default. Rows is a reference to the source list, so adding or removing rows
            // on either object affects both.
            return new QBInvoiceTmp
            {
                TxnID = qbi.TxnID,
                CustomerName = qbi.CustomerName,
                Rows = qbi.Rows,
                BalanceRemaining = qbi.BalanceRemaining
            };
        }

        /// <summary>
        /// Creates a new instance of a QBInvoiceTmp object
        /// </summary>
        /// <returns>A new QBInvoiceTmp instance</returns>
        public override QBInvoiceInfo QBNew() => new QBInvoiceTmp();
    }

    /// <summary>
    /// Concrete implementation of QBCustomerInfo
    /// </summary>
    public class QBCustTmp : QBCustomerInfo
    {
        /// <summary>
        /// Creates a new instance of a QBCustTmp object
        /// </summary>
        /// <returns>A new QBCustTmp instance</returns>
        public override QBCustomerInfo QBNew() => new QBCustTmp();
    }

    /// <summary>
    /// Concrete implementation of QBSalesRep
    /// </summary>
    public class QBSalesRepTmp : QBSalesRep
    {
        /// <summary>
        /// Creates a new instance of a QBSalesRepTmp object
        /// </summary>
        /// <returns>A new QBSalesRepTmp instance</returns>
        public override QBSalesRep QBNew() => new QBSalesRepTmp();
    }
    #endregion

    #region Error Info
    public class ErrorInfoData
    {
        /// <summary>
        /// Each error goes into its own one-entry dictionary, so two errors with the same timestamp
        /// never meet in one dictionary and Dictionary.Add cannot throw on a duplicate key. Entries
        /// keep the order in which they were added.
        /// </summary>
        public void Add(DateTime dt,Exception ex)
        {
            Dictionary<DateTime, Exception> dic = new Dictionary<DateTime, Exception>();
            dic.Add(dt, ex);
            ErrorList.Add(dic);
        }

        /// <summary>
        /// Each element is a one-entry dictionary that pairs a time with an exception. Add creates
        /// these entries.
        /// </summary>
        public List<Dictionary<DateTime,Exception>> ErrorList = new List<Dictionary<DateTime, Exception>>();

    }
    #endregion
    

    public class QBMessage
    {
        /// <summary>
        /// Integer code read from the first segment of a message string, or 0 when that segment is
        /// missing or not a number.
        /// </summary>
        public int type { get; set; }
        public string appName { get; set; } = "";
        public string appId { get; set; } = "";
        public string XML { get; set; } = "";
        public string guid { get; set; } = "";

        /// <summary>
        /// Parses the format written by ToHashString: up to five segments separated by ';', each
        /// holding Base64 of UTF-8 text, in the order type, appName, appId, XML, guid. The Base64
        /// alphabet has no ';', so the split cannot cut through a field. Missing trailing segments
        /// leave their fields as "". An empty segment decodes to "". A segment that is not valid
        /// Base64 makes Convert.FromBase64String throw FormatException, and a null rmsg throws
        /// before any field is set.
        /// </summary>
        public QBMessage(string rmsg)
        {
            string[] ss = rmsg.Split(';');
            // A segment that decodes to something other than an integer leaves type at 0, the same
            // value as when the message has no segments at all.
            type = int.TryParse(ss.Length > 0 ? Encoding.UTF8.GetString(Convert.FromBase64String(ss[0])) : "", out int i) ? i : 0;
            appName = ss.Length > 1 ? Encoding.UTF8.GetString(Convert.FromBase64String(ss[1])) : "";
            appId = ss.Length > 2 ? Encoding.UTF8.GetString(Convert.FromBase64String(ss[2])) : "";
            XML = ss.Length > 3 ? Encoding.UTF8.GetString(Convert.FromBase64String(ss[3])) : "";
            guid = ss.Length > 4 ? Encoding.UTF8.GetString(Convert.FromBase64String(ss[4])) : "";
        }

        public QBMessage(int type, string appName, string appId, string xML, string guid)
        {
            this.type = type;
            this.appName = appName;
            this.appId = appId;
            XML = xML;
            this.guid = guid;
        }

        /// <summary>
        /// Writes the five fields in the order the string constructor reads them, so the
        /// constructor can rebuild the same values from the result. For example, type 3 becomes
        /// "3", which is written as "Mw==". Every string field must be non-null, because
        /// Encoding.UTF8.GetBytes throws on null. The four-argument constructor stores its
        /// arguments without checking them.
        /// </summary>
        public string ToHashString()
        {
            return $"{Convert.ToBase64String(Encoding.UTF8.GetBytes(type.ToString()))};" +
                $"{Convert.ToBase64String(Encoding.UTF8.GetBytes(appName))};" +
                $"{Convert.ToBase64String(Encoding.UTF8.GetBytes(appId))};" +
                $"{Convert.ToBase64String(Encoding.UTF8.GetBytes(XML))};" +
                $"{Convert.ToBase64String(Encoding.UTF8.GetBytes(guid))}";
        }
    }
}
