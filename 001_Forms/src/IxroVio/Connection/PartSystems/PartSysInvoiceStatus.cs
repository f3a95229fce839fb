/*
 * Invoice payment state, with Unpaid at 0 and Paid at 1.
 */
namespace IxroVio.Connection.PartSystems
{
    public enum PartSysInvoiceStatus
    {
      Paid = 1,
      Unpaid = 0
    }
}
