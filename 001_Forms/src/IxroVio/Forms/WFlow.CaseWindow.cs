using IxroVio.Data;
using IxroVio.Forms.CaseControls;

namespace IxroVio.Forms
{
    public partial class WFlow
    {
        /// <summary>
        /// A case moved to another status from its case screen (sender, a CaseNewFlow): its cached case gets the
        /// status and its card goes to that status's column (the move itself is saved by the delay manager)
        /// </summary>
        public void MoveStatusItem(object sender, object tag)
        {
            if (!(sender is CaseNewFlow cf) || cf.env == null || !int.TryParse(tag?.ToString(), out int status))
                return;
            cf.env.Status = status;
            if (DefaultData.Instance.GetItem(cf.env.Envelope_id, out WFItem item, true, false))
                item.Status = status;
            PlaceMoved();
            SetCounts();
        }
    }
}
