/*
 * Builds profit-report lines from cases by combining estimate lines, vendor invoices and labor
 * payrolls, and also holds helpers that group cases, sum report lines and match report exceptions.
 * GetReportLines keeps five keyed dictionaries that are shared across every case in the input:
 * parts, labor by type, LAR labor, other expenses and paint materials. For each case, estimate
 * lines add sales, hours and the references used for matching. Vendor invoices then add costs:
 * first items that match a line, then leftover items. CheckInvCostsOfLine swaps info-line costs
 * for invoice costs, and paid payrolls add actual hours and cost. CountGP runs on every line once,
 * after all cases are done.
 */
using IxroVio.Data;
using IxroVio.Data.Reports;
using DataInfo = IxroVio.Data.DataInfo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Helpers
{
    public class ReportHelper
    {
        /// <summary>
        /// Returns five dictionaries in a fixed order: parts, labor by labor type, LAR labor,
        /// expenses and PM. Parts, expenses and PM each hold one seeded line. The two labor
        /// dictionaries gain one line per labor type they meet. An empty input list still returns
        /// the three seeded lines, with zero totals.
        /// </summary>
        public static List<Dictionary<string, ReportLine>> GetReportLines(List<CaseReportItem> list)
        {
            List<Dictionary<string, ReportLine>> returnList = new List<Dictionary<string, ReportLine>>();

            Dictionary<string, ReportLine> parts = new Dictionary<string, ReportLine>();
            Dictionary<string, ReportLine> labors = new Dictionary<string, ReportLine>();
            Dictionary<string, ReportLine> larLabor = new Dictionary<string, ReportLine>();
            Dictionary<string, ReportLine> expenses = new Dictionary<string, ReportLine>();
            Dictionary<string, ReportLine> pm = new Dictionary<string, ReportLine>();

            // The seeded keys "Other", "OtherAdd" and "PM" are read below through the indexer, so
            // they must exist before the loop. Their display names ("Parts", "Other", "PM") differ
            // from the keys.
            parts.Add("Other", new ReportLine(ReportLineType.Parts, "Parts", true, ""));
            expenses.Add("OtherAdd", new ReportLine(ReportLineType.Other, "Other", true, ""));
            pm.Add("PM", new ReportLine(ReportLineType.Other, "PM", true, ""));
            foreach (var cs in list)
            {
                // These lists are created anew for each case, so a repeated unique_sequence is
                // suppressed only within one case. ulist guards parts, alist guards expenses and
                // PM, and inv_det guards custom-pay and exception costs.
                List<int> ulist = new List<int>();
                List<int> alist = new List<int>();

                List<int> inv_det = new List<int>();

                foreach (DetailItem el in cs.estimate_lines)
                {
                    // A towing line passes both of the skips below, so it is counted even on a
                    // total-loss case or when wf_status is 18.
                    bool towig = false;
                    if (el.line_description.ToUpper().Contains("TOWING"))
                        towig = true;

                    bool total_loss;
                    // On a case whose total_loss parameter is true, estimate lines with est_type 0
                    // are dropped unless they are towing.
                    if (cs.GetBoolParam("total_loss", out total_loss) && total_loss && !towig && el.est_type == 0)
                        continue;

                    int wf_status;
                    if (cs.GetIntParam("wf_status", out wf_status) && wf_status == 18 && !towig && el.est_type == 0)
                        continue;

                    // Lines whose who_pays is "V" or "S" never reach any total, cost or labor
                    // figure.
                    if (el.who_pays == "V" || el.who_pays == "S")
                        continue;


                    #region PARTS
                    // Part sales are act_price × qty, plus part_dmsk_m when the price is nonzero
                    // and est_system is not "C", plus misc_amount. For example, price 50, qty 2,
                    // part_dmsk_m 5 and misc 3 give 100 + 5 + 3 = 108. The stored db_reference,
                    // unique_sequence and description let invoice items match this line later.
                    if (IsPart(el.part_type) && !ulist.Contains(el.unique_sequence))
                    {
                        parts["Other"].Sales += GetDouble(el.act_price * el.qty);
                        parts["Other"].db_refs.Add(el.db_reference);
                        parts["Other"].uniqs.Add(el.unique_sequence);
                        parts["Other"].line_descs.Add(el.line_description);
                        ulist.Add(el.unique_sequence);

                        parts["Other"].AddPart(el, cs.GetCaseRo());
                        if (el.act_price != 0)
                        {
                            parts["Other"].Sales += Convert.ToDouble(cs.est_system == "C" ? 0 : el.part_dmsk_m);
                        }
                        if (el.misc_amount != 0)
                        {
                            parts["Other"].Sales += Convert.ToDouble(el.misc_amount);
                        }
                    }
                    #endregion
                    #region LABORS
                    // Labor is counted separately from parts and expenses, with no duplicate check
                    // on unique_sequence. Each non-LAR labor type gets its own line, tagged with
                    // the RO of the case that first used that type.
                    if (el.labor_type.Length > 0 && el.labor_type != "LAR")
                    {
                        if (!labors.ContainsKey(el.labor_type))
                            labors.Add(el.labor_type, new ReportLine(ReportLineType.Labors, el.labor_type, false, cs.GetCaseRo()));

                        if (Math.Abs(el.labor_amount) > 0)
                        {
                            labors[el.labor_type].Sales += GetDouble(el.labor_amount);
                            // Hours use mod_db_hours when it is nonzero and otherwise db_hours, so
                            // db 2.0 with mod 2.5 gives 2.5. A line with zero labor_amount adds
                            // neither sales nor hours.
                            labors[el.labor_type].Hours += GetDouble(Math.Abs(el.mod_db_hours) > 0 ? el.mod_db_hours : el.db_hours);
                            labors[el.labor_type].AddLabor(el.labor_type, GetDouble(Math.Abs(el.mod_db_hours) > 0 ? el.mod_db_hours : el.db_hours), GetDouble(el.labor_amount));
                        }
                    }
                    // LAR labor goes into its own dictionary under the single key "LAR", following
                    // the same rules.
                    if (el.labor_type.Length > 0 && el.labor_type == "LAR")
                    {
                        if (!larLabor.ContainsKey(el.labor_type))
                            larLabor.Add(el.labor_type, new ReportLine(ReportLineType.Labors, el.labor_type, false, cs.GetCaseRo()));

                        if (Math.Abs(el.labor_amount) > 0)
                        {
                            larLabor[el.labor_type].Sales += GetDouble(el.labor_amount);
                            larLabor[el.labor_type].Hours += GetDouble(Math.Abs(el.mod_db_hours) > 0 ? el.mod_db_hours : el.db_hours);
                            larLabor[el.labor_type].AddLabor(el.labor_type, GetDouble(Math.Abs(el.mod_db_hours) > 0 ? el.mod_db_hours : el.db_hours), GetDouble(el.labor_amount));
                        }
                    }

                    #endregion
                    #region EXPENSES
                    // Every non-part line goes either to PM (when IsPM is true) or to the
                    // "OtherAdd" expense line, once per unique_sequence per case.
                    if (el.act_price != 0 && !IsPart(el.part_type))
                    {
                        // This continue skips the rest of the estimate line, including the
                        // custom-pay and exception costs below, whenever its unique_sequence was
                        // already seen in this case.
                        if (alist.Contains(el.unique_sequence))
                            continue;

                        alist.Add(el.unique_sequence);

                        bool ispm = IsPM(el);
                        if (ispm)
                        {
                            // PM sales take act_price alone, without qty, part_dmsk_m or
                            // misc_amount.
                            pm["PM"].Sales += GetDouble(el.act_price);
                            pm["PM"].AddPart(el, cs.GetCaseRo());
                        }
                        else
                        {
                            expenses["OtherAdd"].Sales += GetDouble(el.act_price * el.qty);
                            expenses["OtherAdd"].AddPart(el, cs.GetCaseRo());
                            if (el.act_price != 0)
                            {
                                expenses["OtherAdd"].Sales += Convert.ToDouble(cs.est_system == "C" ? 0 : el.part_dmsk_m);
                            }
                            if (el.misc_amount != 0)
                            {
                                expenses["OtherAdd"].Sales += Convert.ToDouble(el.misc_amount);
                            }
                        }
                    }
                    else if (el.act_price == 0 && !IsPart(el.part_type))
                    {
                        if (alist.Contains(el.unique_sequence))
                            continue;

                        alist.Add(el.unique_sequence);

                        bool ispm = IsPM(el);
                        if (ispm)
                        {
                            pm["PM"].Sales += GetDouble(el.act_price);
                            pm["PM"].AddPart(el, cs.GetCaseRo());
                        }
                        else
                        {
                            // Here act_price is 0, so only misc_amount changes Sales. AddPart
                            // still records the line, so invoices can be matched to it later.
                            expenses["OtherAdd"].Sales += GetDouble(el.act_price * el.qty);
                            expenses["OtherAdd"].AddPart(el, cs.GetCaseRo());
                            if (el.act_price != 0)
                            {
                                expenses["OtherAdd"].Sales += Convert.ToDouble(cs.est_system == "C" ? 0 : el.part_dmsk_m);
                            }
                            if (el.misc_amount != 0)
                            {
                                expenses["OtherAdd"].Sales += Convert.ToDouble(el.misc_amount);
                            }
                        }
                    }
                    #endregion

                    // A line_paid parameter and matching report exceptions can both add cost to
                    // the same line in one pass, because inv_det is checked only once, before
                    // both.
                    if (!inv_det.Contains(el.unique_sequence))
                    {
                        double d_inv_net;
                        // The line_paid detail parameter is looked up by db_reference. Its cost is
                        // routed to parts, PM or expenses by the same tests used for sales.
                        if (cs.GetDoubleDetParam(el.db_reference, "line_paid", out d_inv_net))
                        {
                            if (IsPart(el.part_type))
                            {
                                inv_det.Add(el.unique_sequence);
                                parts["Other"].AddCost(el.db_reference, el.line_description, "custom pay", d_inv_net);
                            }
                            else
                            {
                                if (IsPM(el))
                                {
                                    inv_det.Add(el.unique_sequence);
                                    pm["PM"].AddCost(el.db_reference, el.line_description, "custom pay", d_inv_net);
                                }
                                else
                                {
                                    inv_det.Add(el.unique_sequence);
                                    expenses["OtherAdd"].AddCost(el.db_reference, el.line_description, "custom pay", d_inv_net);
                                }
                            }
                        }

                        double exc_amount;
                        // The exception amount is the total of every matching entry in
                        // DefaultData.Instance.ReportExceptions.
                        if (GetExceptionNet(el, DefaultData.Instance.ReportExceptions, out exc_amount))
                        {
                            if (IsPart(el.part_type))
                            {
                                inv_det.Add(el.unique_sequence);
                                parts["Other"].AddCost(el.db_reference, el.line_description, "exception", exc_amount);
                            }
                            else
                            {
                                if (IsPM(el))
                                {
                                    inv_det.Add(el.unique_sequence);
                                    pm["PM"].AddCost(el.db_reference, el.line_description, "exception", exc_amount);
                                }
                                else
                                {
                                    inv_det.Add(el.unique_sequence);
                                    expenses["OtherAdd"].AddCost(el.db_reference, el.line_description, "exception", exc_amount);
                                }
                            }
                        }
                    }
                }

                // Invoices run after all estimate lines of the case, so db_refs, uniqs and
                // line_descs are already filled. A PM invoice adds only its first item's cost to
                // PM and skips all other matching. A PM invoice with no items adds nothing.
                foreach (CaseReportInvoice invoice in cs.vendor_invoices)
                {
                    if(IsPMInv(invoice))
                    {
                        var ven_name = DataInfo.SubletVendor.Instance.GetVendorName(invoice.vendor_id);
                        if (invoice.items.Any())
                            pm["PM"].AddInvoiceCost(invoice.items[0].db_ref, invoice.items[0].uniq, invoice.items[0].desc, ven_name + " " + invoice.inv_no, invoice.items[0].net, invoice.status, invoice.invoice_id);
                        continue;
                    }
                    // An item can match both parts and expenses. ParsLastInvItems then sends the
                    // items that matched neither to the expense line.
                    ParseReportLineInvoice(invoice, ref parts);
                    ParseReportLineInvoice(invoice, ref expenses);
                    ParsLastInvItems(invoice, cs.vendor_invoices, cs.GetCaseRo(), ref parts, ref expenses);
                }
                // These calls run once per case on the shared dictionaries. Lines from earlier
                // cases are passed over again, but that leaves their Cost unchanged, because their
                // cost already equals inv_cost.
                CheckInvCostsOfLine(ref parts);
                CheckInvCostsOfLine(ref expenses);
                CheckInvCostsOfLine(ref pm);

                // This runs after the estimate lines, so labor lines already exist. The first call
                // may create new labor types. The call with onlyLAR only updates a "LAR" line that
                // already exists.
                foreach (CaseReportPayRoll payroll in cs.labor_payrolls)
                {
                    ParseReportLinePayrolls(payroll, ref labors);
                    ParseReportLinePayrolls(payroll, ref larLabor, true);
                }
            }

            returnList.Add(parts);
            returnList.Add(labors);
            returnList.Add(larLabor);
            returnList.Add(expenses);
            returnList.Add(pm);

            // CountGP runs once per line, after every case has been added.
            returnList = ParseGPReports(returnList);

            return returnList;
        }

        /// <summary>
        /// Returns DateTime.MinValue when the case_closed_date parameter is missing or cannot be
        /// parsed. TryParse uses the current culture.
        /// </summary>
        public static DateTime GetClosedDate(CaseReportItem report)
        {
            var res = DateTime.MinValue;

            var prm = report.case_params.FirstOrDefault(i => i.param == "case_closed_date");
            if (prm != null)
                DateTime.TryParse(prm.value, out res);

            return res;
        }

        private static bool IsPMInv(CaseReportInvoice invoice)
        {
            return invoice.is_pm;
        }

        /// <summary>
        /// v selects the field to sum: 0 for Sales, 1 for Cost, 2 for Hours and 3 for ActHours. Any
        /// other value returns 0. Each double is converted to decimal, and Convert.ToDecimal throws
        /// on NaN or on values outside the decimal range.
        /// </summary>
        public static decimal GetReportLineSumm(int v, Dictionary<string, ReportLine> list)
        {
            decimal res = new decimal();

            foreach (var item in list)
            {
                switch (v)
                {
                    case 0:
                        res += Convert.ToDecimal(item.Value.Sales);
                        break;
                    case 1:
                        res += Convert.ToDecimal(item.Value.Cost);
                        break;
                    case 2:
                        res += Convert.ToDecimal(item.Value.Hours);
                        break;
                    case 3:
                        res += Convert.ToDecimal(item.Value.ActHours);
                        break;
                }
            }

            return res;
        }

        /// <summary>
        /// Case-insensitive: the description must contain both "PAINT" and "MATER". So "Paint
        /// Materials" is true, while "Paint" alone is false.
        /// </summary>
        public static bool IsPM(DetailItem el)
        {
            return el.line_description.ToUpper().Contains("PAINT") && el.line_description.ToUpper().Contains("MATER") ? true : false;
        }

        /// <summary>
        /// Groups cases by estimator name, putting blank or null names under "NO ESTIMATOR". Cases
        /// keep their input order within each group.
        /// </summary>
        public static Dictionary<string,List<CaseReportItem>> GetEstReports(List<CaseReportItem> list)
        {
            Dictionary<string, List<CaseReportItem>> returnList = new Dictionary<string, List<CaseReportItem>>();
            foreach(var rep in list)
            {
                string estName = rep.GetEstimatorName();
                if (string.IsNullOrEmpty(estName))
                    estName = "NO ESTIMATOR";
                
                if (!returnList.ContainsKey(estName))
                    returnList.Add(estName, new List<CaseReportItem>());
                returnList[estName].Add(rep);
            }

            return returnList;
        }

        /// <summary>
        /// Groups cases by the insurance name looked up from ins_id, putting blank names under
        /// "UNKNOWN". Different ins_id values that have the same name share one group.
        /// </summary>
        public static Dictionary<string, List<CaseReportItem>> GetEstReportsByInsurance(List<CaseReportItem> list)
        {
            Dictionary<string, List<CaseReportItem>> returnList = new Dictionary<string, List<CaseReportItem>>();
            foreach (var rep in list)
            {
                string estName = DefaultData.Instance.GetInsName(rep.ins_id);
                if (string.IsNullOrEmpty(estName))
                    estName = "UNKNOWN";

                if (!returnList.ContainsKey(estName))
                    returnList.Add(estName, new List<CaseReportItem>());
                returnList[estName].Add(rep);
            }

            return returnList;
        }

        #region PRIVATE

        /// <summary>
        /// Changes the lines in place and returns the same list instance.
        /// </summary>
        private static List<Dictionary<string, ReportLine>> ParseGPReports(List<Dictionary<string, ReportLine>> lines)
        {
            foreach (var line in lines)
                foreach (var item in line.Values)
                    item.CountGP();
            return lines;
        }


        /// <summary>
        /// Labor exceptions (LABOR_PERCENT and LABOR_LIST) compute cost from labor_amount, and all
        /// others from act_price. net is the total over all matches. The method returns true when
        /// anything matched, even if net is 0.
        /// </summary>
        public static bool GetExceptionNet(DetailItem detail, List<IReportException> excs, out double net)
        {
            net = 0;
            bool res = false;
            foreach (var exc in excs)
            {
                if (exc.Check(detail.line_description, detail.db_reference))
                {
                    if (exc.Type() == ReportExceptionType.LABOR_PERCENT || exc.Type() == ReportExceptionType.LABOR_LIST)
                        net += exc.Cost(GetDouble(detail.labor_amount));
                    else
                        net += exc.Cost(GetDouble(detail.act_price));
                    res = true;
                }
            }

            return res;
        }

        /// <summary>
        /// Returns true at the first exception that matches, and false for an empty list.
        /// </summary>
        public static bool CheckRepException(string desc, int db_ref, List<IReportException> excs)
        {
            bool res = false;
            foreach (var ex in excs)
            {
                if (ex.Check(desc, db_ref))
                    return true;
            }

            return res;
        }

        /// <summary>
        /// Returns every matching exception in list order, or an empty list when none match.
        /// </summary>
        public static List<IReportException> CheckRepExceptionNew(string desc, int db_ref,List<IReportException> excs)
        {
            List<IReportException> result=new List<IReportException>();
            foreach (var ex in excs)
            {
                if (ex.Check(desc, db_ref))
                    result.Add(ex);
            }

            return result;
        }
        /// <summary>
        /// Returns true at the first match in excs.
        /// </summary>
        public static bool CheckRepException4one(string desc, int db_ref,List<IReportException> excs, List<IReportException> reports)
        {
            bool res = false;
            foreach (var ex in excs)
            {
                if (ex.Check(desc, db_ref))
                    return true;
            }

            return res;
        }

        /// <summary>
        /// Collects only the matching exceptions that are ReportExceptionItem instances. Other
        /// matching implementations are left out.
        /// </summary>
        public static void CheckRepException(string desc, int db_ref, List<IReportException> excs,out List<ReportExceptionItem> exc_list)
        {
            exc_list= new List<ReportExceptionItem>();
            foreach (var ex in excs)
            {
                if (ex.Check(desc, db_ref))
                {
                    if (ex is ReportExceptionItem)
                    {
                        exc_list.Add((ReportExceptionItem)ex);
                    }
                }
                    
            }
        }

        /// <summary>
        /// Only payrolls with status 2 add to a line, with cost = rate × hours; for example, 3.5
        /// hours at 20 adds 70. A line matches when it is a Labors line whose key equals the
        /// payroll's labor_type.
        /// </summary>
        private static void ParseReportLinePayrolls(CaseReportPayRoll payroll, ref Dictionary<string, ReportLine> parts, bool onlyLAR = false)
        {
            bool found = false;
            foreach (var pr in parts)
            {
                if (pr.Value.LineType == ReportLineType.Labors && pr.Key == payroll.labor_type)
                {
                    found = true;
                    if (payroll.status == 2)
                    {
                        pr.Value.ActHours += payroll.hours;
                        pr.Value.Cost += payroll.rate * payroll.hours;
                        pr.Value.AddPayRoll(payroll.labor_type, "payroll " + payroll.date, payroll.hours);
                        pr.Value.AddPayrollCost(payroll.labor_type, "payroll " + payroll.date, payroll.rate * payroll.hours);
                    }
                }
            }

            // A new line is created only for a paid, non-LAR payroll with no matching line. So a
            // LAR payroll counts only if an estimate line has already created "LAR".
            if (!found && payroll.status == 2 && !onlyLAR && payroll.labor_type != "LAR")
            {
                // A line created from a payroll has an empty RO and zero sales and estimated
                // hours.
                parts.Add(payroll.labor_type, new ReportLine(ReportLineType.Labors, payroll.labor_type, false, ""));
                parts[payroll.labor_type].ActHours += payroll.hours;
                parts[payroll.labor_type].Cost += payroll.rate * payroll.hours;
                parts[payroll.labor_type].AddPayRoll(payroll.labor_type, "payroll " + payroll.date, payroll.hours);
                parts[payroll.labor_type].AddPayrollCost(payroll.labor_type, "payroll " + payroll.date, payroll.rate * payroll.hours);
            }
        }

        /// <summary>
        /// Finds invoice items that match no line in parts or others and attaches each one to a
        /// single line in others, with cost net × qty. Matching here uses a positive db_ref or a
        /// description longer than 4 characters; unlike ParseReportLineInvoice, uniq is not used.
        /// </summary>
        private static void ParsLastInvItems(CaseReportInvoice invoice, List<CaseReportInvoice> vendor_invoices, string ro, ref Dictionary<string, ReportLine> parts, ref Dictionary<string, ReportLine> others)
        {
            List<CaseReportInvoiceItem> add_items = new List<CaseReportInvoiceItem>();
            foreach (var nit in invoice.items)
            {
                bool f = false;
                // An invoice with status 3 or above, except status 5, returns before any item is
                // added. For example, status 4 is skipped and status 5 is processed.
                if (invoice.status >= 3 && invoice.status != 5)
                    return;


                #region check parts
                foreach (var pr in parts)
                {
                    if (f)
                        continue;
                    if (nit.db_ref > 0 && pr.Value.db_refs.Contains(nit.db_ref))
                        f = true;
                    else if (nit.desc.Length > 4 && pr.Value.line_descs.Contains(nit.desc))
                        f = true;
                }
                #endregion

                #region check others
                foreach (var pr in others)
                {
                    if (f)
                        continue;
                    if (nit.db_ref > 0 && pr.Value.db_refs.Contains(nit.db_ref))
                        f = true;
                    else if (nit.desc.Length > 4 && pr.Value.line_descs.Contains(nit.desc))
                        f = true;
                }
                #endregion

                if (!f)
                    add_items.Add(nit);
            }

            foreach (var nit in add_items)
            {
                // Only the first entry of others receives the item. For expenses, which holds only
                // "OtherAdd", that entry is the expense line.
                if (others.Count > 0)
                {
                    bool f = false;
                    foreach (var ot in others)
                    {
                        if (!f)
                        {
                            // An item judged returned hits continue while f stays false, so it is
                            // skipped for every entry.
                            if (CheckReturnInv(nit, invoice, vendor_invoices))
                                continue;
                            ReportInfoLine pl = new ReportInfoLine(nit, invoice.inv_no);
                            pl.ro = ro;
                            ot.Value.ReportInfoLines.Add(pl);
                            string vendorname = DataInfo.SubletVendor.Instance.GetVendorName(invoice.vendor_id);
                            ot.Value.AddInvoiceCost(nit.db_ref, nit.uniq, nit.desc, vendorname + " : " + nit.desc, nit.net * nit.qty, invoice.status, invoice.invoice_id);
                            f = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when this invoice has status 6 or 7. It also returns true when any status-6
        /// invoice of the case contains this invoice number (trimmed, case-insensitive) and has an
        /// item with the same positive db_ref or the same description. For example, "A12" is
        /// matched by a return invoice numbered "A12-R".
        /// </summary>
        private static bool CheckReturnInv(CaseReportInvoiceItem nit, CaseReportInvoice invoice, List<CaseReportInvoice> vendor_invoices)
        {
            //6- RETURN APPROVED
            //7- RETURN DENIED

            if (invoice.status == 6 || invoice.status == 7)
                return true;

            foreach (var inv in vendor_invoices)
            {
                if (inv.inv_no.ToUpper().Trim().Contains(invoice.inv_no.ToUpper().Trim()) && inv.status == 6)
                {
                    foreach (var retit in inv.items)
                    {
                        if (retit.db_ref == nit.db_ref && retit.uniq == nit.uniq && retit.db_ref > 0)
                            return true;
                        else if (retit.db_ref == nit.db_ref && retit.db_ref > 0)
                            return true;
                        else if (retit.desc == nit.desc)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// For each info line with a nonzero inv_cost, replaces its cost inside the line total. For
        /// example, Cost 100 that includes a cost of 40, with inv_cost 45, becomes 100 − 40 + 45 =
        /// 105, and the info line's cost becomes 45.
        /// </summary>
        private static void CheckInvCostsOfLine(ref Dictionary<string, ReportLine> parts)
        {
            foreach (var pr in parts)
            {
                foreach (var pl in pr.Value.ReportInfoLines)
                {
                    if (pl.inv_cost != 0)
                    {
                        pr.Value.Cost -= pl.cost;
                        pl.cost = pl.inv_cost;
                        pr.Value.Cost += pl.inv_cost;
                    }
                }
            }
        }

        /// <summary>
        /// An item matches a line by a positive db_ref in db_refs or a positive uniq in uniqs.
        /// Failing that, it matches by a description longer than 4 characters, and is then recorded
        /// with db_ref 0. One item can match, and be costed on, several lines.
        /// </summary>
        private static void ParseReportLineInvoice(CaseReportInvoice invoice, ref Dictionary<string, ReportLine> parts)
        {
            var vendorname = DataInfo.SubletVendor.Instance.GetVendorName(invoice.vendor_id);
            foreach (var pr in parts)
            {
                foreach (var nit in invoice.items)
                {
                    if ((nit.db_ref > 0 && pr.Value.db_refs.Contains(nit.db_ref)) || (nit.uniq > 0 && pr.Value.uniqs.Contains(nit.uniq)))
                    {
                        // Status 6 forces the cost negative, so net 10 with qty 2 gives −20, and
                        // an already negative −20 stays −20. Status 7 records 0.
                        double net = (nit.net * nit.qty);
                        if (invoice.status == 6)
                            net = 0 - Math.Abs((nit.net * nit.qty));
                        if (invoice.status == 7)
                            net = 0;
                        pr.Value.AddInvoiceCost(nit.db_ref, nit.uniq, nit.desc, vendorname + " inv ", net, invoice.status, invoice.invoice_id);
                    }
                    else if (nit.desc.Length > 4 && pr.Value.line_descs.Contains(nit.desc))
                    {
                        double net = (nit.net * nit.qty);
                        if (invoice.status == 6)
                            net = 0 - Math.Abs((nit.net * nit.qty));
                        if (invoice.status == 7)
                            net = 0;
                        pr.Value.AddInvoiceCost(0, nit.uniq, nit.desc, vendorname + " inv ", net, invoice.status,invoice.invoice_id);
                    }
                }
            }
        }

        #region PRIVATE HELPERS

        /// <summary>
        /// Converts val through ToString and double.TryParse in the current culture. Text that
        /// cannot be parsed gives 0, and a null val throws.
        /// </summary>
        private static double GetDouble(object val)
        {
            double res;
            double.TryParse(val.ToString(), out res);
            return res;
        }

        /// <summary>
        /// True when part_type contains "PA", except for exactly "PAE" or "PAS". So "PAN" is true,
        /// "PAE" is false and "LAB" is false.
        /// </summary>
        private static bool IsPart(string part_type)
        {
            return part_type.Contains("PA") ? part_type == "PAE" || part_type == "PAS" ? false : true : false;
        }

        #endregion

        #endregion
    }
}
