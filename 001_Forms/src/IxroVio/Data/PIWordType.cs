/*
 * Whether matching uses the full text or single words.
 */
namespace IxroVio.Data
{
    public enum PIWordType
    {
        FullText = 0,
        Word = 1,
    }
}
