namespace IxroVio.Data
{
    public partial class SessionInfo
    {
        /// <summary>
        /// The signed-in user's company (its name, address, the folders EMS files are exported to)
        /// </summary>
        public CompanyInfo CompanyInfo { get; set; } = new CompanyInfo();

        /// <summary>
        /// What the user's role lets the case window show; null for a manager or estimator, who sees all
        /// </summary>
        public SessionRole Role => IsManagerOrEstim() ? null : new SessionRole { ViewOpertionsColumn = !CheckRoleAct(RoleActionsTypes.SHOW_CASE_TABS) };
    }

    /// <summary>
    /// A role's view of the case: ViewOpertionsColumn, it sees only the work order (operations) and may not check parts
    /// </summary>
    public class SessionRole
    {
        public bool ViewOpertionsColumn { get; set; }
    }
}
