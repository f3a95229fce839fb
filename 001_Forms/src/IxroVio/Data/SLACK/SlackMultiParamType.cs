/*
 * Slack multi-part parameter kinds: file, field or raw.
 */
using System.IO;

namespace IxroVio.Data.SLACK
{
    public enum SlackMultiParamType
    {
        File,
        Field,
        Raw
    }
}
