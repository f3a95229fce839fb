/*
 * Reminder kinds; only FilterECD, at 0, is defined.
 */
namespace IxroVio.Data.DataInfo
{
    public enum ReminderType
    {
        FilterECD = 0
    }
}
