/*
 * Statistic item kinds: case or line.
 */
namespace IxroVio.Forms.Statistic.miniForms
{
    public enum ESItemType
    {
        Case = 0,
        Line = 1

    }
}
