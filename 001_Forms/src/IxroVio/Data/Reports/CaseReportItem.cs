/*
 * Models one repair case for profit reporting, built from a JSON token that carries case fields,
 * estimate lines, detail and case parameters, labor payrolls and vendor invoices. The parameter
 * lookups search case_params and details_params by name, and IsTotalLoss, GetSales and GetCosts
 * build on them. GetSales totals estimate-line revenue and sets xHours. GetCosts totals invoice,
 * payroll and paid-line costs and sets xActHours. GetHours and GetActHours therefore reflect only
 * the last run of those two methods. Both totals track unique_sequence values so a line is not
 * counted twice, with PM lines exempt.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data.Reports
{
    public class CaseReportItem
    {
        public string vehicle { get; set; } = "";
        public string owner { get; set; } = "";
        public string est_system { get; set; } = "";
        public long envlope_id { get; set; }
        public int ins_id { get; set; }
        public DateTime stat_date { get; set; } = DateTime.MinValue;
        public DateTime close_date { get; set; } = DateTime.MinValue;

        public List<DetailItem> estimate_lines = new List<DetailItem>();
        public List<CaseReportPayRoll> labor_payrolls = new List<CaseReportPayRoll>();
        public List<CaseReportInvoice> vendor_invoices = new List<CaseReportInvoice>();
        public List<WFItemParam> case_params = new List<WFItemParam>();
        public List<DetailItemParam> details_params = new List<DetailItemParam>();
        public double PM { get; set; }
        public double PM_COST { get; set; }
        public double ADD_PM { get; set; }
        public double ADD_SERV { get; set; }

        public CaseReportItem(JToken o)
        {
            envlope_id = Helpers.JSONHelper.GetLong(o["envlope_id"]);
            ins_id = Helpers.JSONHelper.GetInt(o["ins_id"]);
            est_system = Helpers.JSONHelper.GetString(o["est_system"]);
            owner = Helpers.JSONHelper.GetString(o["owner"]);
            stat_date = Helpers.JSONHelper.GetDate(o["stat_date"]);
            close_date = Helpers.JSONHelper.GetDate(o["close_date"]);
            vehicle = Helpers.JSONHelper.GetString(o["vehicle"]);

            List<DetailItem> lst;
            List<DetailItemParam> lst_par;
            // Estimate lines and detail params each go through their own JSONHelper parser and are
            // read from separate keys.
            Helpers.JSONHelper.ParseDetailsCapitalLineNames(o["estimate_lines"], out lst, out lst_par);
            List<DetailItemParam> det_par;
            Helpers.JSONHelper.ParseDetParams(o["details_params"], out det_par);
            details_params = det_par;
            estimate_lines = lst;
            
            List<WFItemParam> case_pars;
            Helpers.JSONHelper.ParseCaseParams(o["case_params"], out case_pars);
            case_params = case_pars;
            
            // Each payroll and invoice element is parsed by the JToken constructor of its own
            // class.
            foreach (var i in o["labor_payrolls"])
                labor_payrolls.Add(new CaseReportPayRoll(i));

            foreach (var i in o["vendor_invoices"])
                vendor_invoices.Add(new CaseReportInvoice(i));

            PM = Helpers.JSONHelper.GetDouble(o["PM"]);
            PM_COST = Helpers.JSONHelper.GetDouble(o["PM_COST"]);
            ADD_PM = Helpers.JSONHelper.GetDouble(o["ADD_PM"]);
            ADD_SERV = Helpers.JSONHelper.GetDouble(o["ADD_SERV"]);
        }

        public string GetCaseName()
        {
            string r = "";
            r += $"{vehicle}";
            return r;
        }

        public string GetCaseRo()
        {
            string val = "";

            // Returns the value of the first env_no case parameter, or an empty string when there
            // is none.
            var t = case_params.FirstOrDefault(i => i.param == "env_no");
            if(t != null)
                val = t.value;

            return val;
        }

        /// <summary>
        /// The return value tells whether the parameter exists, and val holds its parsed boolean.
        /// bool.TryParse accepts only true or false in any letter case. For example, "yes" gives a
        /// true return with val false.
        /// </summary>
        public bool GetBoolParam(string v, out bool val)
        {
            val = false;
            var p = case_params.FirstOrDefault(i => i.param == v);
            if (p != null)
            {
                bool r_val = false;
                bool.TryParse(p.value, out r_val);
                val = r_val;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches on both db_ref and the parameter name. It returns true only when the entry
        /// exists and its value parses as a double. An entry with the text "abc" returns false with
        /// val 0.
        /// </summary>
        public bool GetDoubleDetParam(int db_ref, string par, out double val)
        {
            val = 0;
            var p = details_params.FirstOrDefault(i => i.db_reference == db_ref && i.param == par);
            double r = 0;
            if (p != null && double.TryParse(p.value, out r))
            {
                val = r;
                return true;
            }
            return false;
        }

        /// <summary>
        /// As with GetBoolParam, this returns true whenever the parameter exists. When the text is
        /// not an integer, val stays 0.
        /// </summary>
        public bool GetIntParam(string v, out int val)
        {
            val = 0;
            var p = case_params.FirstOrDefault(i => i.param == v);
            if (p != null)
            {
                int r_val = 0;
                int.TryParse(p.value, out r_val);
                val = r_val;
                return true;
            }
            return false;
        }

        /// <summary>
        /// est_list holds comma-separated user ids. The first nonzero id whose name lookup gives a
        /// non-empty string wins. For example, "0,7,9" skips 0, returns user 7's name if it is
        /// non-empty, and otherwise tries 9.
        /// </summary>
        public string GetEstimatorName()
        {
            string val = "";
            var p = case_params.FirstOrDefault(i => i.param == "est_list");

            if (p != null)
            {
                var list = p.value.Split(',');
                if (list.Length > 0)
                    foreach(string _l in list)
                    {
                        int user = 0;
                        int.TryParse(_l, out user);
                        if (user != 0)
                        {
                            var n = DefaultData.Instance.GetNameOfUser(user);
                            val += n;
                            if (!string.IsNullOrEmpty(val))
                                break;
                        }
                    }
            }

            return val;
        }
        /// <summary>
        /// The case is a total loss when total_loss is true, or else when wf_status parses to 18.
        /// Missing or unparseable parameters fall through to false.
        /// </summary>
        public bool IsTotalLoss()
        {
            bool total_loss = false;
            if (GetBoolParam("total_loss", out total_loss))
            {
                if (total_loss)
                    return true;
            }

            int wf_sttus = 0;
            if(GetIntParam("wf_status", out wf_sttus))
            {
                if (wf_sttus == 18)
                    return true;
            }

            
            return false;
        }
        /// <summary>
        /// These are set as side effects of GetSales and GetCosts respectively, and are 0 until
        /// those run.
        /// </summary>
        public decimal xHours { get; set; }
        public double xActHours { get; set; }

        /// <summary>
        /// For each line that is not skipped, adds price times quantity, the misc amount and
        /// part_dmsk_m. The part_dmsk_m term is left out for est_system "C" and when act_price is
        /// 0. These price terms count once per unique_sequence unless the line is PM. labor_amount
        /// and mod_db_hours are added for every line that is not skipped.
        /// </summary>
        public decimal GetSales()
        {

            decimal sale = 0;
            xHours = 0;
            List<string> duplicates = new List<string>();
            foreach (DetailItem it in estimate_lines)
            {
                bool is_PM = Helpers.ReportHelper.IsPM(it);
               
                bool is_towing_line = false;

                // Towing lines are exempt from the total-loss skips below.
                if (it.line_description.ToUpper().Contains("TOWING"))
                    is_towing_line = true;

                bool is_total_loss = false;
                // In a total-loss case only towing lines and lines with est_type other than 0
                // still count. The parameters are read again for every line.
                if (GetBoolParam("total_loss", out is_total_loss) && is_total_loss && !is_towing_line && it.est_type == 0) continue;

                int wf_sttus = 0;
                if (GetIntParam("wf_status", out wf_sttus) && wf_sttus == 18 && !is_towing_line && it.est_type == 0) continue;

                // Example: two non-PM lines with unique_sequence 5. The first adds its price
                // terms, and the second adds only its labor_amount and hours. A PM line adds its
                // price every time and is never recorded in the list.
                if (!duplicates.Contains(it.unique_sequence.ToString()) || is_PM)
                {
                    if(!is_PM) duplicates.Add(it.unique_sequence.ToString());
                    sale += it.act_price * (decimal)it.qty;

                    if (it.misc_amount != 0)
                    {
                        sale += it.misc_amount;
                    }

                    if (it.act_price != 0)
                    {
                        sale += (est_system == "C") ? 0 : it.part_dmsk_m;
                    }
                }

                sale += it.labor_amount;
                xHours = xHours + it.mod_db_hours;
            }

            return sale;
        }

        /// <summary>
        /// Cost comes from three sources in order: vendor invoices, payrolls with status 2, then
        /// estimate lines not already covered.
        /// </summary>
        public decimal GetCosts()
        {
            decimal cost = 0;

            xActHours = 0;

            List<string> duplicates = new List<string>();

            bool is_total_loss = false;
            GetBoolParam("total_loss", out is_total_loss);

            foreach (var inv in vendor_invoices)
            {
                double _in_summ = 0;
                foreach (var it in inv.items)
                {
                    _in_summ += (it.net * it.qty);
                    // Item uniq values are recorded even for invoices whose status adds nothing.
                    // Those lines are still excluded from the estimate-line pass below.
                    if (it.uniq != 0)
                        duplicates.Add(it.uniq.ToString());
                }

                // Statuses below 3 and status 5 add the invoice total. Status 6 subtracts its
                // absolute value, so items totalling 40 or -40 both reduce cost by 40. Statuses 3,
                // 4 and above 6 are ignored.
                if (inv.status < 3 || inv.status == 5)
                    cost += GetDecimal(_in_summ);

                if (inv.status == 6)
                    cost -= Math.Abs(GetDecimal(_in_summ));
            }

            foreach (var pr in labor_payrolls)
            {
                // Only payrolls with status 2 add hours times rate and count toward xActHours.
                if (pr.status == 2)
                {
                    cost += GetDecimal(pr.hours * pr.rate);
                    xActHours = xActHours + pr.hours;
                }
            }

            foreach (DetailItem it in estimate_lines)
            {
                // An estimate line adds cost once: from its line_paid detail parameter if that
                // parses, otherwise from a matching report exception. Exceptions are used only
                // when total_loss is not true. A line with neither adds nothing and is not
                // recorded.
                if (!duplicates.Contains(it.unique_sequence.ToString()) || Helpers.ReportHelper.IsPM(it))
                {
                    double paid_val = 0;
                    if(GetDoubleDetParam(it.db_reference, "line_paid", out paid_val))
                    {
                        cost += GetDecimal(paid_val);
                        duplicates.Add(it.unique_sequence.ToString());
                    }
                    else
                    {
                        double _val = 0;
                        if (!is_total_loss && Helpers.ReportHelper.GetExceptionNet(it, DefaultData.Instance.ReportExceptions, out _val))
                        {
                            cost += GetDecimal(_val);
                            duplicates.Add(it.unique_sequence.ToString());
                        }
                    }
                    
                }
            }

            return cost;
        }

        /// <summary>
        /// Converts through the value's text, and anything decimal.TryParse rejects becomes 0. For
        /// example, 0.00001 as a double prints as "1E-05", which fails to parse and gives 0.
        /// </summary>
        private static decimal GetDecimal<T>(T val)
        {
            decimal res;
            decimal.TryParse(val.ToString(), out res);

            return res;
        }

        /// <summary>
        /// Both return hours from the last GetSales or GetCosts call.
        /// </summary>
        public double GetHours()
        {
           return Convert.ToDouble(xHours);
        }

        public double GetActHours()
        {
            return (double)xActHours;
        }
    }
}
