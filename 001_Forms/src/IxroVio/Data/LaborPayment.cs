/*
 * Holds labor rate settings per labor type plus labor tax values. It also carries two file names
 * with their fixed extensions .pfl and .pfh. GetLabRate looks up a rate in List.
 */
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data
{
    public class LaborPayment
    {
        public List<LaborPaymentItem> List = new List<LaborPaymentItem>();
        public double LaborTaxPre { get; set; }
        public double LaborTaxPost { get; set; }
        public double LaborTaxPrePostAmnt { get; set; }

        public string FileName { get; set; }
        public string FileNameTax { get; set; }
        public string LastError { get; private set; }

        public static string Extension { get { return ".pfl"; } }//расширение файла
        public static string ExtensionTax { get { return ".pfh"; } }//расширение файла

        public LaborPayment()
        {

        }
        public double GetLabRate(string v)
        {
            // Lookup takes the first exact, case-sensitive match on LaborType, and falls back to
            // 44.0 when nothing matches. For example, a Body item at 52 gives 52 for "Body" but 44
            // for "body".
            var LabRateDef = 44.0;
            var l = List.FirstOrDefault(i => i.LaborType == v);
            if(l!=null)
            {
                LabRateDef = l.LaborRate;
            }
            return LabRateDef;
        }
    }
    public class LaborPaymentItem
    {
        public string LaborType { get; set; }
        public string LaborDesc { get; set; }
        public double LaborRate { get; set; }
        public double LaborRateAdjP { get; set; }

        public bool LaborTax { get; set; }
        public double LaborTaxRateP { get; set; }

        public LaborPaymentItem()
        {
            // LaborType and LaborDesc stay null here, so GetLabRate matches such an item only when
            // it is passed null.
            LaborRate = 0;
            LaborRateAdjP = 0;
            LaborTax = false;
            LaborTaxRateP = 0;
        }
    }
}
