/*
 * Report cost item sources, with UNKNOWN at 3.
 */
namespace IxroVio.Data.Reports
{
    public enum ReportCostItemType
    {
        INVOICE_ITEM = 0,
        PAYOLL_ITEM = 1,
        EXPT_ITEM = 2,
        UNKNOWN = 3
    }
}
