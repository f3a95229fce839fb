namespace IxroVio.Data.PAYROLL
{
    /// <summary>
    /// PayRollItem.status values: 0/1 open lines, 2 paid, 3 a negative balance carried on (PaymentHelper adds
    /// its hours back), 4 counted; JSONHelper drops the deleted ones (99)
    /// </summary>
    public enum PayRollType
    {
        NEW = 0,
        WORKED = 1,
        WORKED_PAID = 2,
        COUNT = 4,
        DELETED = 99
    }
}
