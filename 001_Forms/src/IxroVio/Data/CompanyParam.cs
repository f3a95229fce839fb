/*
 * Holds one company setting as a pair of name and value strings, either empty or filled from a
 * JSON token's param_name and param_value fields.
 */
using Newtonsoft.Json.Linq;
using System.Text;

namespace IxroVio.Data
{
    public class CompanyParam
    {
        public string param_name { get; set; }
        public string param_value { get; set; }
        public CompanyParam()
        {

        }
        public CompanyParam(JToken cps)
        {
            param_name = Helpers.JSONHelper.GetString(cps["param_name"]);
            param_value = Helpers.JSONHelper.GetString(cps["param_value"]);
        }
    }
}
