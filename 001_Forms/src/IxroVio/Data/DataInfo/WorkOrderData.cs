/*
 * Builds a work view for one user. WorkOrderItem holds that user's car orders. Each CarOrder comes
 * from a WFItem and keeps only the detail lines assigned to the user. OrderDetail works out hours
 * and a labor description for one line. WorkTimeItem is a time record, read from JSON or filled
 * with defaults.
 */
using DocumentFormat.OpenXml.Office2010.Excel;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxroVio.Data.DataInfo
{
    public class WorkOrderItem
    {
        public int user_id { get; set; }
        public List<CarOrder> Orders = new List<CarOrder>();
    }
    public class CarOrder
    {
        public string Veh { get; set; }
        public string Vin { get; set; }
        public string RO { get; set; }
        public long env_id { get; set; }
        public List<OrderDetail> Details = new List<OrderDetail>();
        public CarOrder() { }
        public CarOrder(WFItem env, int user)
        {
            Vin = env.Vin;
            RO = env.env_no;
            Veh = env.GetYMMShort();
            env_id = env.Envelope_id;
            foreach (DetailItem det in env.det_list)
            {
                int user_assigned;
                // A line is included only when its assigned_user parameter exists and equals user.
                // Lines without that parameter are left out.
                if (env.GetIntDetParam("assigned_user", det.db_reference, out user_assigned))
                {
                    if (user_assigned == user)
                    {
                        Details.Add(new OrderDetail(det));
                    }
                }
            }
        }
    }

    public class OrderDetail
    {
        public string Desc { get; set; }
        public decimal Hours { get; set; }
        public int DBref { get; set; }
        public string Labor { get; set; }
        public OrderDetail() { }
        public OrderDetail(DetailItem d)
        {
            // The operation code is looked up in the shared DefaultData list. If nothing matches,
            // the labor text falls back to "Unknown Operation".
            OperationTypes ot = DefaultData.Instance.OperationTypes.FirstOrDefault(i => i.code == d.operation_type);
            Desc = d.line_description;
            decimal ch;
            // A custom_hours parameter overrides the computed hours.
            if (d.GetDecimalParam("custom_hours", out ch))
            {
                Hours = ch;
            }
            else
            {
                // Hours count only when there is labor cost, and a positive mod_db_hours wins over
                // db_hours. With labor 50, mod 0 and db 2.5 the result is 2.5. With labor 0 it is
                // 0.
                Hours = d.labor_amount > 0 ? (d.mod_db_hours > 0 ? d.mod_db_hours : d.db_hours) : 0;
            }
            DBref = d.db_reference;
            Labor = ot != null ? ot.description : "Unknown Operation";
        }

    }

    public class WorkTimeItem
    {
        public long id { get; set; }
        public int user_id { get; set; }
        public int status { get; set;  }
        public int state { get; set; }
        public string lat { get; set; }
        public string lon { get; set; }
        public DateTime date { get; set; }
        public WorkTimeItem(JToken j)
        {
            id = JSONHelper.GetLong(j["id"]);
            user_id = JSONHelper.GetInt(j["user_id"]);
            status = JSONHelper.GetInt(j["status"]);
            state = JSONHelper.GetInt(j["state"]);
            lat = JSONHelper.GetString(j["lat"]);
            lon = JSONHelper.GetString(j["lon"]);
            date = JSONHelper.GetDate(j["date"]);
        }
        /// <summary>
        /// The defaults are status 1, state 0, coordinates "0" and the current local time.
        /// </summary>
        public WorkTimeItem()
        {
            id = 0;
            user_id = 0;
            status = 1;
            state = 0;
            lat = "0";
            lon = "0";
            date = DateTime.Now;
        }

    }
}
