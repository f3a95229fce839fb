/*
 * Declares an empty internal class named Statuses, with no members.
 */
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;


namespace IxroVio.Data.DataInfo
{
    class Statuses
    {
    }
}
