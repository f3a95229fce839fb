/*
 * Payroll states, valued 0, 2 and 5 with gaps.
 */
namespace IxroVio.Data.PAYROLL
{
    public enum PayRollStatus
    {
        CREATED = 0,
        PROCESSED = 2,
        PAYED = 5
    }
}
