/*
 * Subclass of QBCustomerInfo whose QBNew factory creates another QBCustomers instance.
 */
using IxroVio.QBooksConnect;

namespace IxroVio.Data.QBData
{
    public class QBCustomers : QBCustomerInfo
    {
        public override QBCustomerInfo QBNew()
        {
            return new QBCustomers();
        }
    }
}
