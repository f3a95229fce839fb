/*
 * Plain data holder for one estimate line, collected in BMSdata.EstimateLines. It has no logic, so
 * strings default to null and numbers to zero until a loader sets them.
 */
namespace IxroVio.Data.EMS
{
    public class DamageLineInfo
    {
        public int LineNum { get; set; }
        public int UniqueSequenceNum { get; set; }
        public int SupplementNum { get; set; }
        public string EstimateVerCode { get; set; }
        public int ManualLineInd { get; set; }
        public int AutomatedEntry { get; set; }
        public int LineStatusCode { get; set; }
        public int VendorRefNum { get; set; }
        public string LineDesc { get; set; }
        public string LineHeaderDesc { get; set; }
        public string PartSourceCode { get; set; }
        public string PartType { get; set; }
        public string PartNum { get; set; }
        public string OEMPartNum { get; set; }
        public decimal PartPrice { get; set; }
        public decimal OEMPartPrice { get; set; }
        /// <summary>
        /// The fields ending in Ind are stored as ints, not bools, and nothing here limits them to
        /// 0 or 1.
        /// </summary>
        public int TaxableInd { get; set; }
        public string AfterMarketUsage { get; set; }
        public int PriceJudgmentInd { get; set; }
        public int GlassPartInd { get; set; }
        public int PriceInclInd { get; set; }
        public int Quantity { get; set; }
        public string LaborType { get; set; }
        public string LaborOperation { get; set; }
        /// <summary>
        /// Three separate hour values are kept per line. Nothing in this class keeps them in step,
        /// so each one must be set on its own.
        /// </summary>
        public decimal LaborHours { get; set; }
        public decimal DatabaseLaborHours { get; set; }
        public decimal LaborHoursCalc { get; set; }
        public int LaborInclInd { get; set; }
        public int TaxableLaborInd { get; set; }
        public int LaborHoursJudgmentInd { get; set; }
        public int LaborOperationJudgmentInd { get; set; }
        public int LaborTypeJudgmentInd { get; set; }
        public string LineType { get; set; }
        public string LineItemCategoryCode { get; set; }

    }
}
