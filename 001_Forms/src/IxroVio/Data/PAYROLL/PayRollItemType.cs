namespace IxroVio.Data.PAYROLL
{
    /// <summary>
    /// PayRollItem.type values besides the labor line (0): 1 and 2 are taken off the user's total
    /// (1 the employee insurance kept, UserProcessPayRollItem), 3 is paid on a case like a labor line
    /// (PaymentHelper), 4 a recurring payment (PayRollFlow)
    /// </summary>
    public enum PayRollItemType
    {
        INSPECTION = 1,
        REMEDIATION = 2,
        SHOP = 3,
        REC = 4
    }
}
