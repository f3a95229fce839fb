namespace IxroVio.Data
{
    /// <summary>
    /// The keys of a close issue's data (CaseCloseIssues)
    /// </summary>
    public static class CaseCloseIssueParams
    {
        public const string INVOICE_NO = "invoice_no";
        public const string INVOICE_ID = "invoice_id";
        public const string PART_DESC = "part_desc";
        public const string DB_REF = "db_ref";
        public const string LABOR_TYPE = "labor_type";
        public const string USER_ID = "user_id";
        public const string PAYROLL_ID = "payroll_id";
        public const string PAYROLL_LEFT = "payroll_left";
    }
}
