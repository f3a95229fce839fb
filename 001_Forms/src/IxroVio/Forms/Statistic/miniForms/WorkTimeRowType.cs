/*
 * Work time row kinds, implicitly numbered 0 to 2.
 */
namespace IxroVio.Forms.Statistic.miniForms
{
    public enum WorkTimeRowType
    {
        Item, User, DateItem
    }
}
