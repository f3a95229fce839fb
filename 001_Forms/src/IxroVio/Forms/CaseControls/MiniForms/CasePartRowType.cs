/*
 * Case part row kinds, with Unknown at 2.
 */
namespace IxroVio.Forms.CaseControls.MiniForms
{
    public enum CasePartRowType
    {
        PartRow = 0,
        ScheduledRow = 1,
        Unknown = 2,
    }
}
