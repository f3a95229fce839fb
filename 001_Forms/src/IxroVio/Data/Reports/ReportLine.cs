/*
 * Builds report rows. A ReportLine totals sales, cost and hours for one category and holds
 * ReportInfoLine detail rows. Each detail row collects its own cost and payroll entries as
 * ReportCostItem records. The ReportLine methods find a detail row by labor label, db_ref, uniq or
 * description and forward amounts to it. CountGP then derives the gross-profit amount and
 * percentage from Sales and Cost. Only AddCost also raises the ReportLine's own Cost; the other
 * add methods change detail rows only.
 */
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data.Reports
{
    public class ReportLine
    {
        public ReportLineType LineType { get; set; } = ReportLineType.Other;
        public string Description { get; set; } = "";
        public double Sales { get; set; }
        public double Hours { get; set; }
        public double Cost { get; set; }
        public double ActHours { get; set; }
        public double GPAmnt { get; set; }
        public double GPPrec { get; set; }
        public List<ReportInfoLine> ReportInfoLines = new List<ReportInfoLine>();

        public List<int> db_refs = new List<int>();
        public List<int> uniqs = new List<int>();
        public List<string> line_descs = new List<string>();

        public ReportLine()
        {
        }

        public ReportLine(ReportLineType type)
        {
            LineType = type;
        }
        /// <summary>
        /// Unless no_ril is true, this seeds one LABORS detail row whose desc and lab both equal
        /// desc. AddLabor and AddPayRoll can then find that row by the same label.
        /// </summary>
        public ReportLine(ReportLineType type, string desc, bool no_ril = false, string ro = "")
        {
            LineType = type;
            Description = desc;
            if (!no_ril)
            {
                ReportInfoLines.Add(new ReportInfoLine(desc, desc) { ro = ro });
            }
        }
        /// <summary>
        /// GPAmnt is always recomputed. GPPrec changes only when Sales is positive and the margin
        /// is non-zero, and otherwise keeps its earlier value. For example, Sales 200 and Cost 150
        /// give GPAmnt 50 and GPPrec 25.
        /// </summary>
        public void CountGP()
        {
            GPAmnt = Sales - Cost;
            if (Sales > 0 && GPAmnt != 0)
            {
                GPPrec = (GPAmnt / Sales) * 100;
            }
        }

        public void AddPart(DetailItem det, string ro)
        {
            ReportInfoLines.Add(new ReportInfoLine(det) { ro = ro });
        }

        /// <summary>
        /// A label with no matching row is ignored.
        /// </summary>
        public void AddLabor(string lab, double hrs, double amnt)
        {
            var rec = ReportInfoLines.FirstOrDefault(i => i.lab == lab);
            if (rec != null)
            {
                rec.AddLabors(hrs, amnt);
            }
        }

        /// <summary>
        /// Looks a row up by db_ref when it is positive, and otherwise by trimmed, case-insensitive
        /// description. A row already marked paid is left alone, so only the first cost per row
        /// counts toward both the row and this line's Cost.
        /// </summary>
        public void AddCost(int _db_ref, string desc, string name, double val)
        {
            ReportInfoLine rec = null;
            if (_db_ref > 0)
            {
                rec = ReportInfoLines.FirstOrDefault(i => i.db_ref == _db_ref);
            }
            else
            {
                rec = ReportInfoLines.FirstOrDefault(i => i.desc.ToUpper().Trim() == desc.ToUpper().Trim());
            }

            if (rec != null)
            {
                if (rec.isPaid == false)
                {
                    rec.AddCost(name, val);
                    rec.isPaid = true;
                    Cost += val;
                }
            }
        }

        public void AddPayrollCost(string desc, string name, double val)
        {
            ReportInfoLine rec = null;

            rec = ReportInfoLines.FirstOrDefault(i => i.desc.ToUpper().Trim() == desc.ToUpper().Trim());

            if (rec != null)
            {
                rec.AddCost(name, val);
            }
        }

        /// <summary>
        /// Prefers a match on both db_ref and uniq, then db_ref alone, then description. Unlike
        /// AddCost, every call adds to the row even if it is already paid. It also sets isPaid,
        /// which blocks later AddCost calls on that row.
        /// </summary>
        public void AddInvoiceCost(int _db_ref, int uniq, string desc, string name, double val, int status, long invoice_id)
        {
            ReportInfoLine rec = null;

            if (uniq > 0 && _db_ref > 0)
            {
                rec = ReportInfoLines.FirstOrDefault(i => i.db_ref == _db_ref && i.uniq == uniq);
            }
            else if (_db_ref > 0)
            {
                rec = ReportInfoLines.FirstOrDefault(i => i.db_ref == _db_ref);
            }

            if (rec == null)
            {
                rec = ReportInfoLines.FirstOrDefault(i => i.desc.ToUpper().Trim() == desc.ToUpper().Trim());
            }

            if (rec != null)
            {
                rec.AddInvCost(name, val, invoice_id);
                rec.isPaid = true;
            }
        }

        /// <summary>
        /// val is added to the detail row's act_hrs and listed in PayRollList.
        /// </summary>
        public void AddPayRoll(string lab, string name, double val)
        {
            var rec = ReportInfoLines.FirstOrDefault(i => i.lab == lab);
            if (rec != null)
            {
                rec.AddPayroll(name, val);
            }
        }
    }

    public class ReportCostItem
    {
        public long obj_id { get; set; }
        public string name { get; set; } = "";
        public string summ { get; set; } = "";
        public ReportCostItemType type { get; set; } = ReportCostItemType.UNKNOWN;

        public ReportCostItem(string name, string summ, ReportCostItemType type, long obj_id = 0)
        {
            this.obj_id = obj_id;
            this.name = name;
            this.summ = summ;
            this.type = type;
        }
    }
    /// <summary>
    /// Detail row under a ReportLine. db_ref and uniq default to -1, so rows without them never
    /// match the positive-key lookups.
    /// </summary>
    public class ReportInfoLine
    {
        public string ro { get; set; } = "";
        public ReportInfoLiseType Type;
        public string desc { get; set; } = "";
        public string lab { get; set; } = "";
        public int db_ref { get; set; } = -1;
        public int uniq { get; set; } = -1;
        public double sales { get; set; }
        public double cost { get; set; }
        public double inv_cost { get; set; }
        public double inv_negative { get; set; }
        public double hrs { get; set; }
        public double act_hrs { get; set; }
        public bool isPaid { get; set; }
        public List<ReportCostItem> CostList = new List<ReportCostItem>();
        public List<ReportCostItem> PayRollList = new List<ReportCostItem>();

        public ReportInfoLine()
        {
            Type = ReportInfoLiseType.PARTSLINES;
        }

        /// <summary>
        /// Builds an INVOICEITEM row keyed by the invoice item's db_ref and uniq, with an empty
        /// lab.
        /// </summary>
        public ReportInfoLine(CaseReportInvoiceItem it, string inv)
        {
            desc = it.desc;
            db_ref = it.db_ref;
            uniq = it.uniq;
            lab = "";
            Type = ReportInfoLiseType.INVOICEITEM;
        }

        public ReportInfoLine(string desc, string lab)
        {
            this.desc = desc;
            this.lab = lab;
            Type = ReportInfoLiseType.LABORS;
        }

        public ReportInfoLine(DetailItem det)
        {
            desc = det.line_description;
            db_ref = det.db_reference;
            uniq = det.unique_sequence;
            Type = ReportInfoLiseType.PARTSLINES;
            // Sales starts as price times quantity only, so act_price 12.50 and qty 4 give 50.
            // Labor amounts are added later through AddLabors.
            sales = Convert.ToDouble(det.act_price * (decimal)det.qty);
        }

        public void AddLabors(double hrs, double amnt)
        {
            this.sales = this.sales + amnt;
            this.hrs = this.hrs + hrs;
        }

        public void AddCost(string name, double val)
        {
            cost += val;
            // Amounts are stored as two-decimal text in the current culture.
            CostList.Add(new ReportCostItem(name, val.ToString("F2"), ReportCostItemType.UNKNOWN));
        }

        public void AddInvCost(string name, double val, long invoice_id)
        {
            // Negative amounts go into both inv_negative and inv_cost, so inv_cost is the net
            // total. For example, 100 then -30 gives inv_cost 70 and inv_negative -30.
            if (val < 0)
            {
                inv_negative += val;
            }
            inv_cost += val;
            CostList.Add(new ReportCostItem(name, val.ToString("F2"), ReportCostItemType.INVOICE_ITEM, invoice_id));
        }

        public void AddPayroll(string name, double val)
        {
            act_hrs += val;
            PayRollList.Add(new ReportCostItem(name, val.ToString("F2"), ReportCostItemType.PAYOLL_ITEM));
        }
    }

    
}
