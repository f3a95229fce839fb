namespace IxroVio.Data.PAYROLL
{
    public enum PEXTypes
    {
        NO_ASSIGN = 0,
        ASSIGN_TO = 1,
        NONE = 99,
        DECREASE = 2,
        SETVAL = 3,
        // the names PEXRow/PEXWindow give the same types: the line's KPI bonus goes to a user (data user_id=),
        // its work-hour KPI or the work-hour bonus takes a value (data value=)
        KPI_LINE_BONUS = ASSIGN_TO,
        KPI_WORKHOUR_LINE_BONUS = DECREASE,
        WORK_HOUR_BONUS = SETVAL
    }
}
