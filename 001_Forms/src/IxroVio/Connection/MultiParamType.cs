/*
 * Marks whether a multi-part parameter is a file or a field.
 */
using System.IO;

namespace IxroVio.Connection
{
    public enum MultiParamType
    {
        File,
        Field
    }
}
