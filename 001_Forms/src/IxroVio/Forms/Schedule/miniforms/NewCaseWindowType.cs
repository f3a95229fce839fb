/*
 * New case window mode: scheduled or not scheduled.
 */
namespace IxroVio.Forms.Schedule.miniforms
{
    public enum NewCaseWindowType
    {
        Scheduled = 0,
        NonScheduled = 1
    }
}
