namespace IxroVio.Data
{
    /// <summary>
    /// The CCC ONE link settings (JSONHelper.ParseCCCConf)
    /// </summary>
    public class CCCConfig
    {
        public string login { get; set; } = "";
        public bool enable { get; set; }
        public bool create_ccc { get; set; }
        public bool upload_pics { get; set; }
        public bool check_mech { get; set; }
        public bool set_ccc_ro { get; set; }
        public bool set_job_id { get; set; }
        public bool only_check_mech { get; set; }
    }
}
