// Stand-in for SpreadsheetLight's SLStyle and SLFill: a cell style made by SLDocument.CreateStyle whose
// Fill paints a solid pattern in the colours it is given.
using System.Drawing;
using XlsxStandIn;

namespace SpreadsheetLight
{
    public class SLStyle
    {
        internal SLStyle()
        {
        }

        public SLFill Fill { get; } = new SLFill();

        internal XlsxFormat ApplyTo(XlsxFormat format)
        {
            return format with { FillArgb = Fill.Foreground ?? format.FillArgb, FillBackgroundArgb = Fill.Background ?? format.FillBackgroundArgb };
        }
    }

    public class SLFill
    {
        internal SLFill()
        {
        }

        internal string Foreground { get; private set; }

        internal string Background { get; private set; }

        public void SetPatternForegroundColor(Color PatternForegroundColor)
        {
            Foreground = PatternForegroundColor.ToArgb().ToString("X8");
        }

        public void SetPatternBackgroundColor(Color PatternBackgroundColor)
        {
            Background = PatternBackgroundColor.ToArgb().ToString("X8");
        }
    }
}
