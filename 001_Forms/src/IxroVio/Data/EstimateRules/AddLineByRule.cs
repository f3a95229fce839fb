using System.Linq;

namespace IxroVio.Data.EstimateRules
{
    /// <summary>
    /// A line to add to the case's estimate in the estimating system (AddLinesToSystemWindow, one LineRuleAddTo
    /// each): from the template of a line rule, or a line the case window makes (paint materials)
    /// </summary>
    public class AddLineByRule
    {
        public string description { get; set; } = "";
        /// <summary>the CCC operation code of the line (1 replace, 2 repair, ...; 0 none)</summary>
        public int operation { get; set; }
        public int qty { get; set; }
        public double price { get; set; }
        public double hours { get; set; }
        public double refinish { get; set; }

        public AddLineByRule()
        {
        }

        public AddLineByRule(string description, int operation, int qty, double price, double hours, double refinish)
        {
            this.description = description;
            this.operation = operation;
            this.qty = qty;
            this.price = price;
            this.hours = hours;
            this.refinish = refinish;
        }

        /// <summary>
        /// The line a rule's template adds: its operation (a company operation type's code, or the CCC code itself)
        /// as the CCC code, and its hours as refinish hours when its labor type is refinish (LAR)
        /// </summary>
        public AddLineByRule(EstLineRuleTpl tpl)
        {
            description = tpl.desc;
            var op = DefaultData.Instance.OperationTypes.FirstOrDefault(o => o.code == tpl.operation);
            operation = op != null ? op.ccc_code : int.TryParse(tpl.operation, out int code) ? code : 0;
            qty = tpl.qty;
            price = tpl.price;
            if (tpl.labor_type == "LAR")
            {
                refinish = tpl.hours;
            }
            else
            {
                hours = tpl.hours;
            }
        }
    }
}
