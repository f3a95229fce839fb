/*
 * Comparison kinds an estimate line rule applies, 0 to 5.
 */
namespace IxroVio.Data.EstimateRules
{
    public enum EstLineRuleType
    {
       EXIST = 0,
       HOURSMORE = 1,
       HOURSELESS = 2,
       PRICEMORE = 3,
       PRICELESS = 4,
       CONTAIN = 5,
    }
}
