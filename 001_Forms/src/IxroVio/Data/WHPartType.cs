namespace IxroVio.Data
{
    /// <summary>
    /// WHPart.type: a part in stock, in stock and used on a case, or written off
    /// </summary>
    public enum WHPartType
    {
        AVAIL = 0,
        AVAIL_USED = 1,
        RETIRED = 2
    }
}
