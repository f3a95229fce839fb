/*
 * Holds one named setting of a user within a company. The JToken constructor reads the keys
 * user_id, company_id, param_name and param_value through JSONHelper; the empty constructor leaves
 * the fields to the caller.
 */
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System.Text;

namespace IxroVio.Data
{
    public class UsersParam
    {
        public int user_id { get; set; }
        public int company_id { get; set; }
        public string param { get; set; }
        public string value { get; set; }
        public UsersParam() { }
        public UsersParam(JToken j)
        {
            this.user_id = JSONHelper.GetInt(j["user_id"]);
            this.company_id = JSONHelper.GetInt(j["company_id"]);
            this.param = JSONHelper.GetString(j["param_name"]);
            this.value = JSONHelper.GetString(j["param_value"]);
        }
    }
}
