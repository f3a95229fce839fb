namespace IxroVio.Data
{
    public partial class WHInvoice
    {
        /// <summary>
        /// The case of the invoice (envelope_id), under the name the case window uses
        /// </summary>
        public long Envelope_id => envelope_id;
    }
}
