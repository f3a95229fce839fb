/*
 * Phone book entry kinds, numbered 0 to 3.
 */
namespace IxroVio.Data
{
    public enum PhoneBookType
    {
        Default = 0,
        Vendor = 1,
        Insurance = 2,
        User = 3
    }
}
