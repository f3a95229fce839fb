/*
 * Groups the data held for one envelope: additional info, prec items, detail lines and their
 * params, warehouse parts and invoices, payroll entries, case params, payments, status history and
 * audio items.
 */
using System.Collections.Generic;

namespace IxroVio.Data
{
    public partial class AddData
    {
        #region declare vars
        /// <summary>
        /// Every list below is created empty rather than null, so callers can add to it or iterate
        /// it without checks.
        /// </summary>
        public long env_id { get; set; }
        public List<AddInfoItem> addList = new List<AddInfoItem>();
        public List<PrecItem> plist = new List<PrecItem>();
        public List<DetailItem> dlist = new List<DetailItem>();
        public List<string> clist = new List<string>();
        public List<WHPart> parts = new List<WHPart>();
        public List<WHInvoice> invoices = new List<WHInvoice>();
        public List<PAYROLL.PayRollItem> payroll = new List<PAYROLL.PayRollItem>();

        public List<DetailItemParam> dplist = new List<DetailItemParam>();
        public List<WFItemParam> case_params = new List<WFItemParam>();
        public List<EstCasePayment> payments = new List<EstCasePayment>();
        public List<StatUSHistory> history = new List<StatUSHistory>();
        public List<AudioItem> audioItems = new List<AudioItem>();
        #endregion

    }
}
