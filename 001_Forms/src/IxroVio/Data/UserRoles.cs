namespace IxroVio.Data
{
    /// <summary>
    /// Role ids (SessionInfo.roles) that the payroll rows check: accounting (the bookkeeper, UserRole.BOOKKEEPER)
    /// may edit any line; a checker only looks (no first-commit file names its id: one not used by another role)
    /// </summary>
    public enum UserRoles
    {
        UR_ACCOUNTING = UserRole.BOOKKEEPER,
        UR_CHECKER = 31
    }
}
