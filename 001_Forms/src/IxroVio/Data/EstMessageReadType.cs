/*
 * How a message was read; UNKNOWN sits at 999.
 */
namespace IxroVio.Data
{
    public enum EstMessageReadType
    {
        AUTO_READ = 0,
        MANUAL_READ = 1,
        UNKNOWN = 999,
        AFTER_TIME_READ = 2
    }
}
