/*
 * Report exception kinds; declaration order differs from value order.
 */
namespace IxroVio.Data.Reports
{
    public enum ReportExceptionType
    {
       CUSTOM_NET = 0,
       LIST_NET = 1,
       PAID = 3,
       PROFIT_PERCENT = 2,
       LABOR_PERCENT = 5,
       LABOR_LIST = 4,
    }
}
