// Stand-in for Microsoft.Office.Interop.Excel's Worksheet: a named sheet of cells, reached through its
// Cells, Columns and Rows ranges. Names follow Excel's rules: 1 to 31 characters, none of : \ / ? * [ ],
// and unique in the workbook; another name fails as it does in Excel.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using XlsxStandIn;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet
    {
        internal const int MaxRow = 1048576;
        internal const int MaxColumn = 16384;

        private readonly Workbook workbook;

        internal Worksheet(Workbook workbook, string name)
        {
            this.workbook = workbook;
            Sheet = new XlsxSheet(name);
            Cells = new Range(this, RangeKind.Cells, 1, 1, MaxRow, MaxColumn);
            Columns = new Range(this, RangeKind.Columns, 1, 1, MaxRow, MaxColumn);
            Rows = new Range(this, RangeKind.Rows, 1, 1, MaxRow, MaxColumn);
        }

        internal XlsxSheet Sheet { get; }

        public string Name
        {
            get { return Sheet.Name; }
            set
            {
                if (string.IsNullOrEmpty(value) || value.Length > 31 || value.IndexOfAny(new[] { ':', '\\', '/', '?', '*', '[', ']' }) >= 0)
                {
                    throw new COMException("The sheet name '" + value + "' is not valid: 1 to 31 characters, none of : \\ / ? * [ ].");
                }
                if (workbook.Worksheets.List.Any(s => s != this && string.Equals(s.Name, value, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new COMException("That name is already taken. Try a different one.");
                }
                Sheet.Name = value;
            }
        }

        public Range Cells { get; }

        public Range Columns { get; }

        public Range Rows { get; }
    }
}
