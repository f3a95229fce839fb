/*
 * Holds a collision estimate's parsed data (claim, people, lines and totals by category) and turns
 * its labor totals into a labor payment. GetLabPayment asks GetLAB for each code in a fixed set of
 * labor type codes. GetLAB finds the matching entry in LaborTotalsInfo and gets an hourly rate
 * from GetDoubleLP. LaborTotalsInfo must be filled before GetLabPayment is called, or every rate
 * comes out zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data.EMS
{
    public class ApplicationInfo
    {
        public string ApplicationType { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationVer { get; set; }
        public string DatabaseVer { get; set; }
        public string DatabaseDateTime { get; set; }
    }

    public class BMSdata
    {
        public string RefClaimNum { get; set; }
        public DateTime CreateDate { get; set; }
        public string InsuranceCompany { get; set; }
        public BMSVehicleInfo Vehicle { get; set; }
        /// <summary>
        /// The collections and person objects start non-null so loaders can add to them at once.
        /// Vehicle has no initializer and stays null until it is set.
        /// </summary>
        public ApplicationInfo ApplicationInfo = new ApplicationInfo();
        public BMSPersonInfo Holder = new BMSPersonInfo();
        public BMSPersonInfo Owner = new BMSPersonInfo();
        public List<BMSPersonInfo> Estimators = new List<BMSPersonInfo>();
        public List<DamageLineInfo> EstimateLines = new List<DamageLineInfo>();
        public List<TotalInfo> LaborTotalsInfo = new List<TotalInfo>();
        public List<TotalInfo> PartsTotalsInfo = new List<TotalInfo>();
        public List<TotalInfo> OtherChargesTotalsInfo = new List<TotalInfo>();
        public List<TotalInfo> SummaryTotalsInfo = new List<TotalInfo>();
        public string DeductibleStatus { get; set; }
        public string DeductibleAmt { get; set; }

        public BMSdata()
        {
            CreateDate = DateTime.Now;
        }

        /// <summary>
        /// Always returns eleven items in this fixed order, one per code, even when a code has no
        /// total. The tax fields and the tax file name stay zero or empty.
        /// </summary>
        public LaborPayment GetLabPayment()
        {
            LaborPayment lp = new LaborPayment
            {
                FileName = "BMS.xml",
                FileNameTax = "",
                LaborTaxPost = 0,
                LaborTaxPre = 0,
                LaborTaxPrePostAmnt = 0,
                List =
                {
                    GetLAB("LAB"),
                    GetLAB("LAR"),
                    GetLAB("LAM"),
                    GetLAB("LAF"),
                    GetLAB("LAS"),
                    GetLAB("LAD"),
                    GetLAB("LAE"),
                    GetLAB("LAG"),
                    GetLAB("LAU"),
                    GetLAB("LA1"),
                    GetLAB("LA2")
                }
            };
            return lp;
        }

        private LaborPaymentItem GetLAB(string type)
        {
            LaborPaymentItem lpi = new LaborPaymentItem
            {
                LaborDesc = "",
                LaborRate = 0,
                LaborRateAdjP = 0,
                LaborTax = false,
                LaborTaxRateP = 0,
                LaborType = ""
            };

            // Only the first total with a matching type is used, and later duplicates are ignored.
            // With no match, the item keeps empty strings and a zero rate.
            TotalInfo LaborLine = LaborTotalsInfo.FirstOrDefault(i => i.TotalType == type);
            if (LaborLine != null)
            {
                lpi.LaborType = LaborLine.TotalType;
                lpi.LaborDesc = LaborLine.TotalTypeDesc;
                lpi.LaborRate = GetDoubleLP(LaborLine.TotalAmt, LaborLine.TotalHours);
            }

            return lpi;
        }

        private double GetDoubleLP(decimal x, decimal y)
        {
            double result = 0;
            try
            {
                // The rate is amount over hours, rounded to two places by the F2 format: 250 over
                // 4 gives 62.50, which is read back as 62.5. Zero hours throws
                // DivideByZeroException, and the empty catch turns that into a rate of 0.
                decimal d = x / y;
                double.TryParse(d.ToString("F2"), out result);
            }
            catch
            {
            }

            return result;
        }
    }
}
