using IxroVio.QBooksConnect;

namespace IxroVio.Data.QBData
{
    public class QBSaleReps : QBSalesRep
    {
        public override QBSalesRep QBNew() => new QBSaleReps();
    }
}
