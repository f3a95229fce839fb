/*
 * Message kinds 0 to 2, with UNKNOWN at 999.
 */
namespace IxroVio.Data
{
    public enum EstMessageType
    {
        NOTIFY = 0,
        DIALOG = 1,
        TASK = 2,
        UNKNOWN = 999
    }
}
