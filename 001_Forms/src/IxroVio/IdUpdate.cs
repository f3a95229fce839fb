/*
 * Holds process-wide static values: one long id and two int lines.
 */
namespace IxroVio
{
    public static class IdUpdate
    {
        public static long env_id = 0;
        public static int uperLine = 0, loweLine = 0;
    }
}
