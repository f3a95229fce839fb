using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data.DataInfo
{
    /// <summary>
    /// A vendor or an insurance company as the phone book template lists them (PrintClass.GetTempatePhoneBook),
    /// from the vendors (SubletVendor) and insurances (DefaultData) the program has read; what it does not keep stays empty
    /// </summary>
    public class PhoneBookContact
    {
        public int id;
        public string company = "";
        public string attention = "";
        public string contact_name = "";
        public string phoneNumber = "";
        public string faxNumber = "";
        public string street = "";
        public string city = "";
        public string state = "";
        public string zip = "";
        public string email = "";

        public static List<PhoneBookContact> Vendors => SubletVendor.Instance.all_vendor_list.Select(v => new PhoneBookContact
        {
            id = v.vendor_id,
            company = v.name ?? "",
            phoneNumber = v.phone ?? "",
            zip = v.zip > 0 ? v.zip.ToString() : "",
            email = v.email ?? "",
        }).ToList();

        public static List<PhoneBookContact> Insurances => DefaultData.Instance.Insurances.Select(i => new PhoneBookContact
        {
            id = i.id,
            company = i.name ?? "",
        }).ToList();
    }
}
