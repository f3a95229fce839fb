/*
 * Filter categories, numbered 1 to 7; no member has 0.
 */
namespace IxroVio.Data.DataInfo
{
    public enum FilterType
    {
        ECD = 1,
        SUBLET = 2,
        PART = 3,
        INSURANCE = 4,
        Excel = 5,
        ICONS = 6,
        DATECREATED = 7,
    }
}
