/*
 * Computes payroll figures from labor settings, envelope parameters and existing payroll items,
 * and checks detail lines against payroll and report exceptions. GetRate and GetTax look up one
 * labor type in a LaborPayment list. GetPrecHours scales hours by an envelope percentage, with
 * role-specific overrides supplied by GetRolePrecent. GetPaymentHours nets the hours still owed
 * against earlier payroll items, and GetPrecPayRoll splits an item into percentage shares. The
 * exception checks only filter the given lists through each exception's own Check.
 */
using IxroVio.Data.PAYROLL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Helpers
{
    public static class PaymentHelper
    {
        /// <summary>
        /// Returns the rate of the first entry whose trimmed LaborType equals the trimmed ltype,
        /// case-sensitively, or 0 when none matches.
        /// </summary>
        public static double GetRate(string ltype, Data.LaborPayment pay)
        {
            double r = 0;

            foreach(var i in pay.List)
            {
                if(i.LaborType.Trim() == ltype.Trim())
                {
                    return i.LaborRate;
                }
            }

            return r;
        }

        /// <summary>
        /// Uses the same first-match rule as GetRate, but returns the tax flag, and false when no
        /// entry matches.
        /// </summary>
        public static bool GetTax(string ltype, Data.LaborPayment pay)
        {
            bool t = false;
            foreach (var i in pay.List)
            {
                if (i.LaborType.Trim() == ltype.Trim())
                {
                    return i.LaborTax;
                }
            }
            return t;
        }

        /// <summary>
        /// With prec 30 and 10 hours, oitem ends with 7 hours, an amount of 7 × rate and " (70 %)"
        /// added to its comment; the returned item comes from the PayRollItem(item, prec)
        /// constructor.
        /// </summary>
        public static PayRollItem GetPrecPayRoll(PayRollItem item, double prec, out PayRollItem oitem)
        {
            oitem = item;
            oitem.hours = oitem.hours * ((100 - prec)/100);
            oitem.amnt = oitem.hours * oitem.rate;
            oitem.comment += " (" + (100 - prec).ToString() + " %)";
            return new PayRollItem(item, prec);
        }

        /// <summary>
        /// Only items for this envelope, labor type and user with type 0 or 3 count; paid collects
        /// hours of status 2 items.
        /// </summary>
        public static double GetPaymentHours(string key, long envelope_id, double hours, List<PayRollItem> payroll_items, int uid, out double paid)
        {
            var phc = payroll_items.Where(i => i.envelope_id == envelope_id
                    && (i.type == 0 || i.type == 3) 
                    && i.labor_type == key
                    && i.user_id == uid)
                    .ToList();
            double subtract = hours;
            paid = 0;
            foreach(var i in phc)
            {
                switch (i.status)
                {
                    // Status 2 hours are deducted and also reported as paid.
                    case 2:
                        {
                            subtract -= i.hours;
                            paid += i.hours;
                        }
                        break;
                    // Status 3 hours are added back as an absolute value, so a stored -1 or 1 both
                    // raise the remaining hours by 1.
                    case 3:
                        {
                            subtract += Math.Abs(i.hours);
                        }
                        break;
                    case 0:
                    case 1:
                        {
                            // Status 0 or 1 items are deducted only once they have a positive id;
                            // an item with id 0 changes nothing. For example, 10 hours, a status 2
                            // item of 4, a status 3 item of -1 and an unsaved status 1 item of 2
                            // give 7, with paid 4.
                            if (i.id > 0)
                            {
                                subtract -= i.hours;
                            }
                        }
                        break;
                }
            }

            subtract = Math.Round(subtract, 2);
            return subtract;
        }

        /// <summary>
        /// Reads the envelope's "precent_pay" as a percentage; if it does not parse, prec is 0 and
        /// the result is 0 unless a role override applies. For example, 8 hours at 50 give 4, and
        /// precent reports 50.
        /// </summary>
        public static double GetPrecHours(Data.WFItem env, double hours, out double precent, string lab)
        {
            env.GetParam("precent_pay", out string prec_s);
            double.TryParse(prec_s, out double prec);
            prec = GetRolePrecent(env, lab, prec);
            hours = hours * prec / 100;
            precent = prec;
            return hours;
        }

        /// <summary>
        /// Only LAR, LAB, LAF, LAM and LAG have their own role parameter; any other labor code
        /// keeps the envelope percentage.
        /// </summary>
        private static double GetRolePrecent(Data.WFItem env, string lab, double prec)
        {
            switch (lab)
            {
                case "LAR":
                    // The override replaces prec only when the parameter exists and parses as a
                    // number; otherwise the incoming value is kept.
                    if (env.GetParam("role_precent_13", out string prec_13) && double.TryParse(prec_13, out double prec_r13))
                    {
                        prec = prec_r13;
                    }
                    break;
                case "LAB":
                    if (env.GetParam("role_precent_3", out string prec_3) && double.TryParse(prec_3, out double prec_r3))
                    {
                        prec = prec_r3;
                    }
                    break;
                case "LAF":
                    if (env.GetParam("role_precent_16", out string prec_16) && double.TryParse(prec_16, out double prec_r16))
                    {
                        prec = prec_r16;
                    }
                    break;
                case "LAM":
                    if (env.GetParam("role_precent_17", out string prec_17) && double.TryParse(prec_17, out double prec_r17))
                    {
                        prec = prec_r17;
                    }
                    break;
                case "LAG":
                    if (env.GetParam("role_precent_21", out string prec_21) && double.TryParse(prec_21, out double prec_r21))
                    {
                        prec = prec_r21;
                    }
                    break;
                default:
                    break;
            }

            return prec;

        }

        /// <summary>
        /// False for a null line; otherwise true when at least one exception both matches the line
        /// and has type NO_ASSIGN.
        /// </summary>
        public static bool CheckNoAssignExceptions(Data.DetailItem dl, List<PayRollException> exc)
        {
            if(dl == null)
            {
                return false;
            }

            if (exc.Where(i => i.Check(dl) && i.Type == PEXTypes.NO_ASSIGN).ToList().Count > 0)
            {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Applies the same NO_ASSIGN rule as the DetailItem overload, but to a plain string.
        /// </summary>
        public static bool CheckNoAssignExceptions(string dl, List<PayRollException> exc)
        {
            if(dl == null)
            {
                return false;
            }

            if (exc.Where(i => i.Check(dl) && i.Type == PEXTypes.NO_ASSIGN).ToList().Count > 0)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// oexs receives every matching exception of any type; the return value only says whether
        /// there is at least one.
        /// </summary>
        public static bool CheckExceptions(Data.DetailItem dl, List<PayRollException> exc, out List<PayRollException> oexs)
        {
            oexs = exc.Where(i => i.Check(dl)).ToList();
            if(oexs.Count > 0)
            {
                return true;
            }
                
            return false;
        }

        public static bool CheckExceptions(Data.DetailItem dl, List<Data.Reports.IReportException> exc, out List<Data.Reports.IReportException> oexs)
        {
            // Report exceptions are matched on the line's description and database reference, not
            // on the whole DetailItem.
            oexs = exc.Where(i => i.Check(dl.line_description, dl.db_reference)).ToList();
            if(oexs.Count > 0) { return true; }
            return false;
        }
        

    }
}
