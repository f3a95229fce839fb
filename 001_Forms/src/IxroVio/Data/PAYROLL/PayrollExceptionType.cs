namespace IxroVio.Data.PAYROLL
{
    /// <summary>
    /// PayRollException.type values
    /// </summary>
    public static class PayrollExceptionType
    {
        public const int default_it = 0;
    }
}
