using IxroVio.QBooksConnect;

namespace IxroVio.Data.QBData
{
    public class QBAccounts : IQBAccounts
    {
        public override IQBAccounts QBNew() => new QBAccounts();
    }
}
