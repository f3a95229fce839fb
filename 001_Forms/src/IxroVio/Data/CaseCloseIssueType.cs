/*
 * Numbers the case-close issue kinds. UNKNOWN is 999 and PAYROLL_LABOR_NOTPAID is 1000, outside
 * the 0 to 4 run.
 */
namespace IxroVio.Data
{
    public enum CaseCloseIssueType
    {
        UNKNOWN = 999,
        PART_NOT_RECEIVED = 0,
        PAYROLL_ISSUE = 1,
        INVOICE_NOT_RETURNED = 2,
        PART_NOT_IN_ESTIMATE = 3,
        PAYROLL_LABOR_NEGATIVE = 4,
        PAYROLL_LABOR_NOTPAID = 1000
    }
}
