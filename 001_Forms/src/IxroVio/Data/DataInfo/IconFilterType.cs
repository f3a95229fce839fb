/*
 * Numbers the icon filters 0 to 11, covering payment, parts, customer, invoice, paint, offer and
 * labor states.
 */
namespace IxroVio.Data.DataInfo
{
    public enum IconFilterType
    {
        NOTPAID = 0,
        PARTS_ISSUE = 1,
        CUSTOMER_MSG = 2,
        INVOICES_ADDED = 3,
        SUP_ADDED = 4,
        CUSTOMER_FILES = 5,
        COST_PAINT = 6,
        PPD = 7,
        OFFERS = 8,
        NOT_RETURNED_INV = 9,
        NO_LABOR = 10,
        STORED_PART = 11
    }
}
