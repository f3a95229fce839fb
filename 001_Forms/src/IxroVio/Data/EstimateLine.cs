using System;
using System.Collections.Generic;
using System.Linq;
using IxroVio.Data.EstimateRules;
using IxroVio.Data.PAYROLL;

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

        /// <summary>
        /// The templates of the line rules whose rules the estimate's lines meet (every rule of and_list, one of or_list;
        /// the rules' ids found among rules by ParseORAndList) and whose line it has not yet
        /// </summary>
        public static List<EstLineRuleTpl> RuleLinesToAdd(List<DetailItem> lines, List<EstLineRuleTpl> tpls, List<EstLineRule> rules)
        {
            Func<EstLineRule, bool> has = r => lines.Any(r.Matches);
            return tpls.Where(tpl =>
            {
                tpl.ParseORAndList(rules);
                if (tpl.OR_Rules.Count == 0 && tpl.AND_Rules.Count == 0)
                    return false;
                if (lines.Any(d => (d.line_description ?? "").Trim().ToUpper() == (tpl.desc ?? "").Trim().ToUpper()))
                    return false;
                return (tpl.OR_Rules.Count == 0 || tpl.OR_Rules.Any(has)) && tpl.AND_Rules.All(has);
            }).ToList();
        }
    }

    /// <summary>
    /// The labor hours of a case's estimate as the case window's payroll tab totals them
    /// </summary>
    public static class EstimateTotals
    {
        /// <summary>
        /// Adds to alllab (per user: [0] estimate hours, [2] paid, [5] negative) and byltype (per user and labor type,
        /// the same keys) the hours of the lines assigned to each user (assigned_user; the leftover user takes the
        /// leftover hours off the line); ltypetotal gets per labor type [0] the estimate's hours and [1] 0 for the paid ones.
        /// A line's hours: its custom hours, else the (modified) hours of a line with labor.
        /// </summary>
        public static Dictionary<int, Dictionary<int, double>> GetTotalLines(IEnumerable<DetailItem> lines, Dictionary<int, Dictionary<int, double>> alllab,
            out Dictionary<string, Dictionary<int, double>> ltypetotal, ref Dictionary<int, Dictionary<string, Dictionary<int, double>>> byltype)
        {
            ltypetotal = new Dictionary<string, Dictionary<int, double>>();
            foreach (var d in lines)
            {
                if (string.IsNullOrEmpty(d.labor_type))
                    continue;
                double h = (double)d.GetExcAmntHours();
                if (h == 0)
                    continue;
                if (!ltypetotal.ContainsKey(d.labor_type))
                    ltypetotal.Add(d.labor_type, new Dictionary<int, double> { { 0, 0 }, { 1, 0 } });
                ltypetotal[d.labor_type][0] += h;
                double left = 0;
                if (d.GetLeftOverUser(out int luid, out decimal lh))
                {
                    left = (double)lh;
                    Add(alllab, byltype, luid, d.labor_type, 0, left);
                }
                if (d.GetIntParam("assigned_user", out int uid) && uid != 0)
                    Add(alllab, byltype, uid, d.labor_type, 0, h - left);
            }
            return alllab;
        }

        /// <summary>
        /// Puts the negative payroll items (taken-back hours) of each user under key 5 of byltype
        /// </summary>
        public static void SetNegativeByUser(Dictionary<int, Dictionary<string, Dictionary<int, double>>> byltype, List<PayRollItem> payrolls)
        {
            foreach (var p in payrolls.Where(i => i.hours < 0))
                Add(null, byltype, p.user_id, p.labor_type, 5, p.hours);
        }

        static void Add(Dictionary<int, Dictionary<int, double>> alllab, Dictionary<int, Dictionary<string, Dictionary<int, double>>> byltype, int uid, string ltype, int key, double h)
        {
            if (alllab != null)
            {
                if (!alllab.ContainsKey(uid))
                    alllab.Add(uid, new Dictionary<int, double> { { 0, 0 }, { 2, 0 }, { 5, 0 } });
                alllab[uid][key] += h;
            }
            if (!byltype.ContainsKey(uid))
                byltype.Add(uid, new Dictionary<string, Dictionary<int, double>>());
            if (!byltype[uid].ContainsKey(ltype ?? ""))
                byltype[uid].Add(ltype ?? "", new Dictionary<int, double> { { 0, 0 }, { 2, 0 }, { 5, 0 } });
            byltype[uid][ltype ?? ""][key] += h;
        }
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
