using IxroVio.QBooksConnect;
using System;

namespace IxroVio.Data.QBData
{
    public class QBReceivePayment : IQBReceivePayment
    {
        public override IQBReceivePayment QBNew() => new QBReceivePayment();

        public void SetDate(DateTime dt)
        {
            TxnDate = dt.ToString("yyyy-MM-dd");
        }
    }
}
