/*
 * Plain property classes describing an invoice: header fields, lines, customer, email and address
 * references, linked transactions, custom fields, tax detail and timestamps. They hold no logic.
 * Nested classes are reached from QBOnlineInvoice and QBInvLine by property type, and reference
 * classes carry a value and sometimes a name.
 */
using System;
using System.Collections.Generic;

namespace IxroVio.QBooksConnect
{
    /// <summary>
    /// Amounts are doubles except Deposit, which is an int. TxnTaxDetail is typed object, so it
    /// holds whatever is assigned rather than being bound to the TxnTaxDetail class declared below.
    /// Transaction and due dates are strings, while MetaData uses DateTime.
    /// </summary>
    public class QBOnlineInvoice
    {
        public string TxnDate { get; set; }
        public string domain { get; set; }
        public string PrintStatus { get; set; }
        public SalesTermRef SalesTermRef { get; set; }
        public double TotalAmt { get; set; }
        public List<QBInvLine> Line { get; set; }
        public string DueDate { get; set; }
        public bool ApplyTaxAfterDiscount { get; set; }
        public string DocNumber { get; set; }
        public bool sparse { get; set; }
        public CustomerMemo CustomerMemo { get; set; }
        public int Deposit { get; set; }
        public double Balance { get; set; }
        public CustomerRef CustomerRef { get; set; }
        public object TxnTaxDetail { get; set; }
        public string SyncToken { get; set; }
        public List<LinkedTxn> LinkedTxn { get; set; }
        public BillEmail BillEmail { get; set; }
        public ShipAddr ShipAddr { get; set; }
        public string EmailStatus { get; set; }
        public BillAddr BillAddr { get; set; }
        public MetaData MetaData { get; set; }
        public List<CustomField> CustomField { get; set; }
        public string Id { get; set; }
        
    }
    
    public class BillAddr
    {
        public string Line4 { get; set; }
        public string Line3 { get; set; }
        public string Line2 { get; set; }
        public string Line1 { get; set; }
        public string Long { get; set; }
        public string Lat { get; set; }
        public string Id { get; set; }
    }

    public class BillEmail
    {
        public string Address { get; set; }
    }

    public class CustomerMemo
    {
        public string value { get; set; }
    }

    public class CustomerRef
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    public class CustomField
    {
        public string DefinitionId { get; set; }
        public string StringValue { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
    }

    public class ItemRef
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// One invoice line. DetailType is free text next to both a SalesItemLineDetail and a
    /// SubTotalLineDetail, and nothing here enforces which one is filled.
    /// </summary>
    public class QBInvLine
    {
        public string Description { get; set; }
        public string DetailType { get; set; }
        public SalesItemLineDetail SalesItemLineDetail { get; set; }
        public int LineNum { get; set; }
        public double Amount { get; set; }
        public string Id { get; set; }
        public SubTotalLineDetail SubTotalLineDetail { get; set; }
    }

    public class LinkedTxn
    {
        public string TxnId { get; set; }
        public string TxnType { get; set; }
    }

    /// <summary>
    /// Creation and last-update times as DateTime values.
    /// </summary>
    public class MetaData
    {
        public DateTime CreateTime { get; set; }
        public DateTime LastUpdatedTime { get; set; }
    }

    /// <summary>
    /// Qty is decimal while UnitPrice is double, so computing a line amount from them needs an
    /// explicit conversion.
    /// </summary>
    public class SalesItemLineDetail
    {
        public TaxCodeRefItem TaxCodeRef { get; set; }
        public decimal Qty { get; set; }
        public double UnitPrice { get; set; }
        public ItemRef ItemRef { get; set; }
    }

    /// <summary>
    /// A separate terms shape with Id and Name, unlike SalesTermRef, which carries only value.
    /// </summary>
    public class SalesTermRefOnline
    {
        public string Id { get; set; }
        public String Name { get; set; }
    }

    public class SalesTermRef
    {
        public string value { get; set; }
    }

    public class ShipAddr
    {
        public string City { get; set; }
        public string Line1 { get; set; }
        public string PostalCode { get; set; }
        public string Lat { get; set; }
        public string Long { get; set; }
        public string CountrySubDivisionCode { get; set; }
        public string Id { get; set; }
    }

    /// <summary>
    /// Has no members, so an instance says only whether the detail is present.
    /// </summary>
    public class SubTotalLineDetail
    {
    }

    public class TaxCodeRefItem
    {
        public string value { get; set; }
    }

    public class TaxLine
    {
        public string DetailType { get; set; }
        public double Amount { get; set; }
        public TaxLineDetail TaxLineDetail { get; set; }
    }

    public class TaxLineDetail
    {
        public double NetAmountTaxable { get; set; }
        public int TaxPercent { get; set; }
        public TaxRateRef TaxRateRef { get; set; }
        public bool PercentBased { get; set; }
    }

    public class TaxRateRef
    {
        public string value { get; set; }
    }

    public class TxnTaxCodeRef
    {
        public string value { get; set; }
    }

    /// <summary>
    /// Groups a tax code reference, the total tax and per-rate TaxLine entries; each TaxLineDetail
    /// records the taxable base, a whole-number TaxPercent and the rate reference.
    /// </summary>
    public class TxnTaxDetail
    {
        public TxnTaxCodeRef TxnTaxCodeRef { get; set; }
        public double TotalTax { get; set; }
        public List<TaxLine> TaxLine { get; set; }
    }
    

}
