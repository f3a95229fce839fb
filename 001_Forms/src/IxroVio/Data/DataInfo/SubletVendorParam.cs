/*
 * Holds one named parameter value that belongs to the vendor given by vendor_id.
 */
namespace IxroVio.Data.DataInfo
{
    public class SubletVendorParam
    {
        public string param { get; set; }
        public string value { get; set; }
        public int vendor_id { get; set; }
    }
}
