/*
 * Warehouse item card kinds, with Unknown at 2.
 */
namespace IxroVio.Forms.WHouse
{
    public enum WHItemCardType
    {
        WHInvoice = 0,
        WHCaseDetail = 1,
        Unknown = 2
    }
}
