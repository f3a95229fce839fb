/*
 * Declares the public class SqlHelper, which has no members here.
 */
namespace IxroVio.Data
{
    public class SqlHelper
    {
    }
}
