/*
 * Row kinds in the not-paid case list.
 */
namespace IxroVio.Forms.Controls.mForms.Notes
{
    public enum  NotPaidCaseRowType
    {
        NOT_PAID = 0,
        SAME_CASES = 1,
        NOT_RETURNED_INV = 2 
    }
}
