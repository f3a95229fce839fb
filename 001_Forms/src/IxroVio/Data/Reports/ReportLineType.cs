/*
 * Report line groups: parts, labors, paint, other.
 */
namespace IxroVio.Data.Reports
{
    public enum ReportLineType
    {
        Parts = 0, Labors = 1, Paint = 2, Other = 3
    }
}
