namespace IxroVio.Data.PAYROLL
{
    public enum PayRollStatus
    {
        CREATED = 0,
        PAYED = 5
    }
}
