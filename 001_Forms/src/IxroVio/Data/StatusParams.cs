/*
 * Plain data shapes for statuses, role entries and actions. A StatusItem carries its index,
 * display name and group, plus three lists that start empty so callers can add to them without
 * null checks.
 */
using System.Collections.Generic;
using System.Net.Http.Headers;

namespace IxroVio.Data
{
    public class StatusParams
    {
        public int status_id { get; set; }
        public string param { get; set; }
        public string value { get; set; }
    }

    public class StatusItem
    {
        public int status_id { get; set; }
        public int index { get; set; }
        public string Name { get; set; }
        public int group { get; set; }

        /// <summary>
        /// Public fields rather than properties, but Json.NET serializes both by default.
        /// </summary>
        public List<StatRoleItem> view_list = new List<StatRoleItem>();
        public List<StatRoleItem> move_list = new List<StatRoleItem>();
        public List<StatusAction> actions = new List<StatusAction>();

        /// <summary>
        /// Returns Name, so a list control bound to these items shows the name text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
    public class StatRoleItem
    {
        public int role_id { get; set; }
        public string role_name { get; set; }
    }
    public class StatusAction
    {
        public int status_id { get; set; }
        public int action_id { get; set; }
        public string action_name { get; set; }
        public int company_id { get; set; }
    }
}
