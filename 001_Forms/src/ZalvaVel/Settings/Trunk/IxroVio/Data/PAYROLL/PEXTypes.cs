namespace IxroVio.Data.PAYROLL
{
    public enum PEXTypes
    {
        NO_ASSIGN = 0,
        ASSIGN_TO = 1,
        NONE = 99,
        DECREASE = 2,
        SETVAL = 3
    }
}
