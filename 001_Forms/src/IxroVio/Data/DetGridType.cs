/*
 * Column kinds of the detail grid, numbered 0 to 5.
 */
namespace IxroVio.Data
{
    public enum DetGridType
    {
        DESCRIPTION = 0,
        OEMNUM = 1,
        PARTSRECIEVE = 2,
        CORECHRG = 3,
        SUBLETLBR = 4,
        SLBRSTATE = 5
    }
}
