using IxroVio.QBooksConnect;

namespace IxroVio.Data.QBData
{
    public class QBPaymentMethod : IQBPaymentMethod
    {
        public override IQBPaymentMethod QBNew() => new QBPaymentMethod();
    }
}
