using IxroVio.Helpers;
using Newtonsoft.Json.Linq;

namespace IxroVio.Data.PAYROLL
{
    /// <summary>
    /// A payment added to every employee's payroll of a period (company param recurring_payments, a JSON list)
    /// </summary>
    public class RecurringPaymentItem
    {
        public string Description { get; set; } = "";
        public double Amnt { get; set; }

        public RecurringPaymentItem(JToken j)
        {
            Description = JSONHelper.GetString(j["description"]);
            Amnt = JSONHelper.GetDouble(j["amnt"]);
        }
    }
}
