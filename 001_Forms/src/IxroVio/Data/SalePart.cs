namespace IxroVio.Data
{
    /// <summary>
    /// A part line of a case as QuickBooks holds it: the quantity in stock, sold and invoiced (CaseNewFlow's part rows)
    /// </summary>
    public class SalePart
    {
        public long e_id { get; set; }
        public int line_id { get; set; }
        public double QBQty { get; set; }
        public double QBSale { get; set; }
        public double QBInvoice { get; set; }
    }
}
