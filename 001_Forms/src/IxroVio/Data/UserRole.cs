namespace IxroVio.Data
{
    /// <summary>
    /// Role ids as SessionInfo.roles holds them
    /// </summary>
    public enum UserRole
    {
        ADMIN = 2,
        ESTIMATOR = 8,
        OWNER = 23,
        BOOKKEEPER = 30
    }
}
