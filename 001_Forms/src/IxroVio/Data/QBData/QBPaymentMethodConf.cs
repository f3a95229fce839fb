/*
 * Holds the name, deposit and account settings for one payment method, each defaulting to an empty
 * string.
 */
namespace IxroVio.Data
{
    public class QBPaymentMethodConf
    {
        public string name { get; set; } = "";
        public string deposit { get; set; } = "";
        public string account { get; set; } = "";
        

        public QBPaymentMethodConf()
        {
        }
    }
}
