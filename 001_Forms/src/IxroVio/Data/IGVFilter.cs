/*
 * Declares one filter: its field key, name and data check.
 */
namespace IxroVio.Data
{
    public interface IGVFilter
    {
        string GetFieldKey();
        bool CheckFilter(object data);
        string GetName();
    }
}
