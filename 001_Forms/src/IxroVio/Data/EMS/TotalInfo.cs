/*
 * One total entry of an estimate, such as a labor category. BMSdata reads TotalType,
 * TotalTypeDesc, TotalAmt and TotalHours to price labor.
 */
namespace IxroVio.Data.EMS
{
    public class TotalInfo
    {
        public string TotalType { get; set; }
        public string TotalTypeDesc { get; set; }
        public string TotalSubType { get; set; }
        public string TaxType { get; set; }
        public int TierNum { get; set; }
        public decimal TaxAmt { get; set; }
        public string AdjustmentType { get; set; }
        public decimal TaxAdjustmentAmt { get; set; }
        public decimal TotalAdjustmentAmt { get; set; }
        public decimal TaxableAmt { get; set; }
        public decimal TaxTotalAmt { get; set; }
        public decimal TotalAmt { get; set; }

        /// <summary>
        /// Divisor for the labor rate in BMSdata; if it is left at zero, the rate becomes 0.
        /// </summary>
        public decimal TotalHours
        {
            get; set;
        }

        /// <summary>
        /// Strings start empty and amounts start at zero, so a copied description is never null on
        /// a default instance.
        /// </summary>
        public TotalInfo()
        {
            TotalType = "";
            TotalSubType = "";
            TotalHours = 0;
            TotalTypeDesc = "";
            TaxType = "";
            TierNum = 0;
            TaxAmt = 0;
            AdjustmentType = "";
            TaxAdjustmentAmt = 0;
            TotalAdjustmentAmt = 0;
            TaxableAmt = 0;
            TaxTotalAmt = 0;
            TotalAmt = 0;
        }
    }
}
