/*
 * Filter pad kinds: color or choice.
 */
namespace IxroVio.Forms.Schedule.GridView
{
    public enum FilterPadType
    {
        Color = 0,
        Choose = 1
    }
}
