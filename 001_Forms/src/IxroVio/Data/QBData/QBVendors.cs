using IxroVio.QBooksConnect;

namespace IxroVio.Data.QBData
{
    public class QBVendors : IQBVendorInfo
    {
        public override IQBVendorInfo QBNew() => new QBVendors();
    }
}
