using System;
using System.Collections.Generic;
using IxroVio.Data;

namespace IxroVio.Helpers
{
    /// <summary>
    /// Invoice rules the part invoice window (AddPartInvoice) and the invoice flow (WFINVFlow) rest on
    /// </summary>
    public static partial class InvoiceHelper
    {
        /// <summary>
        /// How many pictures the invoice's image params (image_1, image_2, ...) already number: the highest number,
        /// or their count when that is more, so that the next picture added is image_(n+1) and overwrites none
        /// </summary>
        public static int GetNumInv(List<WHInvoiceParam> images)
        {
            int n = 0;
            foreach (var p in images)
            {
                string s = (p.param ?? "").Substring((p.param ?? "").LastIndexOf('_') + 1);
                if (int.TryParse(s, out int k) && k > n)
                    n = k;
            }
            return Math.Max(n, images.Count);
        }
    }
}
