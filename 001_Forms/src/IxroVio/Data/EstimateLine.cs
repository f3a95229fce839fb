using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data
{
    /// <summary>
    /// A line of a case's estimate or supplement; est_part is the line itself when it orders a part, else null
    /// </summary>
    public class EstimateLine
    {
        public DetailItem line;
        public string line_desc { get; set; } = "";
        public DetailItem est_part;

        public EstimateLine(DetailItem d)
        {
            line = d;
            line_desc = d.line_description ?? "";
            est_part = IsPartLine(d) ? d : null;
        }

        /// <summary>
        /// A line that orders a part: a part type PA* (not PAE, an existing part) or operation OP13, with a quantity
        /// </summary>
        public static bool IsPartLine(DetailItem d)
        {
            string pt = d.part_type ?? "";
            return (pt.Contains("PA") || d.operation_type == "OP13") && pt != "PAE" && d.qty != 0;
        }
    }

    /// <summary>
    /// The lines of the original estimate (line indicator without S)
    /// </summary>
    public class CaseEstimate
    {
        public List<EstimateLine> lines = new List<EstimateLine>();
    }

    /// <summary>
    /// One supplement of the estimate: the lines whose line indicator is that supplement's (S01, S02, ...)
    /// </summary>
    public class SupplementsList
    {
        public string line_indicator { get; set; } = "";
        public List<EstimateLine> EstimateWListlines = new List<EstimateLine>();
    }

    public partial class AddData
    {
        static bool IsSupplement(DetailItem d) => (d.line_indicator ?? "").ToUpper().Contains("S");

        /// <summary>
        /// The case's estimate lines (of dlist) in line order
        /// </summary>
        public CaseEstimate estimate => new CaseEstimate
        {
            lines = dlist.Where(d => !IsSupplement(d)).OrderBy(d => d.line_number).Select(d => new EstimateLine(d)).ToList()
        };

        /// <summary>
        /// The case's supplements, each with its lines, in the order of their indicators
        /// </summary>
        public List<SupplementsList> supplements => dlist.Where(IsSupplement)
            .GroupBy(d => d.line_indicator.ToUpper())
            .OrderBy(g => g.Key)
            .Select(g => new SupplementsList { line_indicator = g.Key, EstimateWListlines = g.OrderBy(d => d.line_number).Select(d => new EstimateLine(d)).ToList() })
            .ToList();
    }
}
