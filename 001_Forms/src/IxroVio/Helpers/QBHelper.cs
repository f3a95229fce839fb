/*
 * Totals estimate detail lines into accounting buckets: parts, non-taxable parts, sublet, five
 * labor categories with their hours, other labor, additional charges, towing and paint materials.
 * The line-summing methods skip lines whose who_pays is S, V or C. When the envelope's total_loss
 * flag is set, they also skip lines whose est_type is not 1. Results are added to the caller's ref
 * arguments rather than assigned, so the caller must zero them first or the new amounts pile onto
 * the old ones. Separate helpers sum payment fees and read a one-rate tax setting from JSON.
 */
namespace IxroVio.Helpers
{
    #region Using Directives

    using System;
    using System.Linq;
    using IxroVio.Data;
    using System.Collections.Generic;
    using Newtonsoft.Json.Linq;

    #endregion

#pragma warning disable 1591

    public class QBHelper
    {
        /// <summary>
        /// Only lines whose part_type contains PA are counted. The first line for a given
        /// unique_sequence carries that sequence's amounts, and later lines with the same sequence
        /// are skipped for Add, Part, misc and non-tax sums.
        /// </summary>
        public static void GetPartsAmounts(WFItem env, List<DetailItem> l, ref decimal Part, ref decimal NonTaxPart,
            ref decimal Add, ref decimal Subl)
        {
            env.GetBoolParam("total_loss", out bool isTL);
            // Holds trimmed unique_sequence strings already counted. A sequence is recorded only
            // after all of its line's checks below have run.
            var used_seq = new List<string>();
            foreach (var d in l)
            {
                if (d.who_pays == "S" || d.who_pays == "V")
                    continue;

                if (d.who_pays == "C")
                    continue;

                if (isTL && d.est_type != 1)
                    continue;

                if (d.part_type.Contains("PA"))
                {
                    // OP13 lines go to Add once per sequence, at act_price or at db_price when
                    // act_price is 0. Quantity is not applied here.
                    if (d.operation_type == "OP13")
                    {
                        if (!used_seq.Contains(d.unique_sequence.ToString().Trim()))
                            Add = Add + (d.act_price != 0 ? d.act_price : d.db_price);
                    }
                    else if (d.part_type == "PAS")
                    {
                        // Sublet does not use the used_seq check, so every PAS line counts.
                        // Example: act_price 10, qty 2 and part_dmsk_m 3 with EstSystem not C
                        // gives 20 + 3 = 23.
                        Subl = Subl + d.act_price * d.qty;
                        if (d.act_price != 0)
                            Subl = Subl + (env.EstSystem == "C" ? 0 : d.part_dmsk_m);
                    }
                    else
                    {
                        if (!used_seq.Contains(d.unique_sequence.ToString().Trim()))
                        {
                            Part = Part + d.act_price * d.qty;
                            // Markup is added only when the line has an actual price and the
                            // estimating system is not C.
                            if (d.act_price != 0)
                                Part = Part + (env.EstSystem == "C" ? 0 : d.part_dmsk_m);
                        }
                    }

                    // A misc amount goes to Part unscaled on OP16 lines, and otherwise to Subl
                    // times qty.
                    if (d.misc_amount != 0)
                        if (!used_seq.Contains(d.unique_sequence.ToString().Trim()))
                            if (d.operation_type != "OP16")
                                Subl = Subl + d.misc_amount * d.qty;
                            else
                                Part = Part + d.misc_amount;

                    // Untaxed non-sublet parts also count toward NonTaxPart at qty × act_price,
                    // without markup. They remain in Part as well.
                    if (!d.part_tax && d.part_type.Length > 0 && d.part_type != "PAS")
                        if (!used_seq.Contains(d.unique_sequence.ToString().Trim()))
                            NonTaxPart = NonTaxPart + d.qty * d.act_price;
                    used_seq.Add(d.unique_sequence.ToString().Trim());
                }
            }
        }

        public static void GetLaborsAmnt(WFItem env, List<DetailItem> l, ref decimal Blab, ref decimal blh,
            ref decimal Plab, ref decimal plh,
            ref decimal Mlab, ref decimal mlh,
            ref decimal Flab, ref decimal flh,
            ref decimal Glab, ref decimal glh,
            ref decimal Add)
        {
            env.GetBoolParam("total_loss", out bool isTL);
            foreach (var d in l)
            {
                if (d.who_pays == "S" || d.who_pays == "V")
                    continue;

                if (d.who_pays == "C")
                    continue;

                if (isTL && d.est_type != 1)
                    continue;

                // Lines with no labor type are skipped before the switch.
                if (d.labor_type.Length <= 0) continue;
                switch (d.labor_type)
                {
                    case "LAB":
                        Blab = Blab + d.labor_amount;
                        // Hours come from mod_db_hours and are added only when the line has a
                        // nonzero labor amount.
                        if (d.labor_amount != 0)
                            blh = blh + d.mod_db_hours;
                        break;
                    case "LAR":
                        Plab = Plab + d.labor_amount;
                        if (d.labor_amount != 0)
                            plh = plh + d.mod_db_hours;
                        break;
                    case "LAM":
                        Mlab = Mlab + d.labor_amount;
                        if (d.labor_amount != 0)
                            mlh = mlh + d.mod_db_hours;
                        break;
                    case "LAF":
                        Flab = Flab + d.labor_amount;
                        if (d.labor_amount != 0)
                            flh = flh + d.mod_db_hours;
                        break;
                    case "LAG":
                        Glab = Glab + d.labor_amount;
                        if (d.labor_amount != 0)
                            glh = glh + d.mod_db_hours;
                        break;
                    // Any other code containing LA is treated as additional labor, with no hours
                    // tracked.
                    default:
                        if (d.labor_type.Contains("LA"))
                            if (d.labor_amount != 0)
                                Add = Add + d.labor_amount;
                        break;
                }
            }
        }

        /// <summary>
        /// Non-part lines add to tow or Add once per unique_sequence. Lines describing both paint
        /// and materials feed PMRate. plh is only read here, to compute a base paint-materials
        /// rate.
        /// </summary>
        public static void GetAddAmounts(WFItem env, List<DetailItem> l, ref decimal Add, ref decimal tow,
            ref decimal PMRate, ref decimal plh)
        {
            env.GetBoolParam("total_loss", out bool isTL);
            var used_ln = new List<int>();
            // This stays true until a paint-materials line gives a positive running PMRate without
            // an S in its line indicator.
            var hasPaintMat = true;
            foreach (var d in l)
            {
                if (d.who_pays == "S" || d.who_pays == "V")
                    continue;

                if (d.who_pays == "C")
                    continue;

                if (isTL && d.est_type != 1)
                    continue;

                if (!used_ln.Contains(d.unique_sequence)
                    && d.part_type.Length == 0)
                {
                    // Matching is case-insensitive on the description. The else branch excludes
                    // only descriptions containing both PAINT and MATERIALS, so those lines never
                    // reach Add.
                    if (d.line_description.ToUpper().Contains("TOWING"))
                        tow = tow + d.act_price;
                    else if ((!d.line_description.ToUpper().Contains("PAINT")) ||
                             (!d.line_description.ToUpper().Contains("MATERIALS")))
                    {
                        if (d.act_price != 0) Add = Add + d.act_price * d.qty;
                        else if (d.misc_amount != 0) Add = Add + d.misc_amount;
                    }

                    used_ln.Add(d.unique_sequence);
                }

                // This part runs for every filtered line, regardless of part type or earlier
                // sequences. Only descriptions containing both words continue.
                if (!d.line_description.ToUpper().Contains("PAINT") ||
                    !d.line_description.ToUpper().Contains("MATERIALS")) continue;
                PMRate = PMRate + (d.act_price > 0 ? d.act_price : d.db_price);
                if (PMRate > 0 && !d.line_indicator.Contains("S"))
                    hasPaintMat = false;
            }

            // The base rate from the envelope is added on top of any summed amounts only when no
            // qualifying paint-materials line cleared the flag.
            if (hasPaintMat)
                PMRate = PMRate + env.GetPaintMaterialsBRate(plh);
        }

        public static void ParseMurkUpNotInLines(WFItem env, List<DetailItem> l, ref decimal add, ref decimal nonTaxPart)
        {
            // If any line has both markup and an actual price, nothing is added. Unlike the other
            // summing methods, this one applies no who_pays or total-loss filter.
            if (l.Where(i => i.part_dmsk_m != 0 && i.act_price != 0).ToList().Count > 0) return;
            foreach (var line in l.Where(i => i.part_dmsk_m != 0 && i.act_price == 0).ToList())
            {
                var lineAbove = l.FirstOrDefault(i => i.line_number == line.line_number - 1);
                var partLineAboveHasTax = false;
                if (lineAbove != null)
                    partLineAboveHasTax = lineAbove.part_tax;
                if (partLineAboveHasTax)
                    add = add + line.part_dmsk_m;
                else
                    nonTaxPart = nonTaxPart + line.part_dmsk_m;
            }
        }

        /// <summary>
        /// Sums fee_amnt over all payments, so an empty list gives 0.
        /// </summary>
        public static void QBParseFee(WFItem env, List<EstCasePayment> payments, out double fee)
        {
            fee = 0.0;
            foreach (var fee1 in payments) fee = fee + fee1.fee_amnt;
        }

        /// <summary>
        /// Returns true only when TAX_1 is set and TAX_2 through TAX_4 are not.
        /// </summary>
        public static bool CheckOnceTax(string taxInfo, out decimal tax)
        {
            // Default rate used if parsing fails before TAX_RATE1 is read.
            tax = 0.07m;
            try
            {
                var j = JObject.Parse(taxInfo);
                var tax1 = JSONHelper.GetBool(j["TAX_1"]);
                var tax2 = JSONHelper.GetBool(j["TAX_2"]);
                var tax3 = JSONHelper.GetBool(j["TAX_3"]);
                var tax4 = JSONHelper.GetBool(j["TAX_4"]);
                // TAX_RATE1 is stored as a percent, so 7 becomes 0.07. The rate is kept even when
                // the flag check below fails.
                tax = JSONHelper.GetDecimal(j["TAX_RATE1"]) / 100;
                if (tax1 && !tax2 && !tax3 && !tax4) return true;
            }
            catch
            {
            }

            // Reached on a failed flag check or on any exception, such as invalid JSON.
            return false;
        }
    }

#pragma warning restore 1591
}
