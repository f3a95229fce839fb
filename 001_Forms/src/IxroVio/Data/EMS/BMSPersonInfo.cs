namespace IxroVio.Data.EMS
{
    /// <summary>
    /// A person of a BMS estimate (BMSdata.Holder, Owner, Estimators): name, company and contacts
    /// </summary>
    public class BMSPersonInfo
    {
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string CompanyName { get; set; } = "";
        public string Phone { get; set; } = "";
        public string Email { get; set; } = "";
    }
}
