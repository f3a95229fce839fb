/*
 * Report detail list kinds, numbered 0 to 3.
 */
namespace IxroVio.Data.Reports
{
    public enum ReportInfoLiseType
    {
        PARTSLINES = 0,
        LABORS = 1,
        INVOICEITEM = 2,
        REPAIRORDER = 3,
    }
}
