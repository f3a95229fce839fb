/*
 * Comparison item source: none, estimate or case.
 */
namespace IxroVio.Forms.CaseControls.MiniForms
{
    public enum CompareItemType
    {
        None = 0,
        Estimate = 1,
        Case = 2
    }
}
