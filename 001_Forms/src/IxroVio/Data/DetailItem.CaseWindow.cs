using IxroVio.Helpers;

namespace IxroVio.Data
{
    public partial class DetailItem
    {
        /// <summary>
        /// The status of the line's part (its "part_status" param, as the warehouse keeps it); 0 when not set
        /// </summary>
        public int status_id => GetIntParam("part_status", out int v) ? v : 0;

        /// <summary>
        /// Whether the signed-in user may see this line (CaseHelper.CheckDetailForMe)
        /// </summary>
        public bool CheckDetailForMe(SessionInfo session) => CaseHelper.CheckDetailForMe(this, session);
    }
}
