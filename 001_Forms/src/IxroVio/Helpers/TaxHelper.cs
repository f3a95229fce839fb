/*
 * Adds tax to an amount, where the taxable part above cTaxLimit uses fTax percent, the part up to
 * the limit uses Tax percent, and nonTax stays untaxed.
 */
using System;

namespace IxroVio.Helpers
{
    public static class TaxHelper
    {
        /// <summary>
        /// Example: cor 1500, nonTax 100, limit 1000, fTax 5 and Tax 8 give 400 × 1.05 + 100 + 1000
        /// × 1.08 = 1600. When cor is 0 or less, the result is 0.
        /// </summary>
        public static decimal GetCor(decimal cor, decimal nonTax, double cTaxLimit, double fTax, double Tax)
        {
            decimal res = new decimal();
            if (cor - nonTax > Convert.ToDecimal(cTaxLimit))
                res = (cor - nonTax - Convert.ToDecimal(cTaxLimit)) * ((new decimal(100) + Convert.ToDecimal(fTax)) / new decimal(100)) + nonTax + Convert.ToDecimal(cTaxLimit) * ((new decimal(100) + Convert.ToDecimal(Tax)) / new decimal(100));
            else if (cor > 0)
                res = (cor - nonTax) * ((new decimal(100) + Convert.ToDecimal(Tax)) / new decimal(100)) + nonTax;

            return res;
        }
    }
}
