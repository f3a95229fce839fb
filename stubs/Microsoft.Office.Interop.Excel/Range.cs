// Stand-in for Microsoft.Office.Interop.Excel's Range (a cell, a block of cells, whole rows or whole
// columns of a worksheet) with its Font, Style and Interior, as Excel's COM objects behave: the indexers
// return the item as `dynamic` and setting an item sets its value. Item(RowIndex, ColumnIndex) is the cell
// at that offset from the range's top-left cell; Item(Index) alone counts cells left to right, then down
// (so Cells[col][row] is the cell in row `row`, column `col`), or whole rows of Rows and whole columns of
// Columns; Rows["5:3"] is rows 3 to 5. Values and formats go to the worksheet, which keeps them for saving.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using HorizontalAlignmentValues = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues;
using XlsxStandIn;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlHAlign
    {
        xlHAlignCenter = -4108,
        xlHAlignLeft = -4131,
    }

    internal enum RangeKind
    {
        Cells,
        Rows,
        Columns,
    }

    public class Range
    {
        private readonly Worksheet sheet;
        private readonly RangeKind kind;
        private readonly int row1;
        private readonly int col1;
        private readonly int row2;
        private readonly int col2;

        internal Range(Worksheet sheet, RangeKind kind, int row1, int col1, int row2, int col2)
        {
            if (row1 < 1 || col1 < 1 || row2 > Worksheet.MaxRow || col2 > Worksheet.MaxColumn || row1 > row2 || col1 > col2)
            {
                throw new COMException("The range lies outside the worksheet.");
            }
            this.sheet = sheet;
            this.kind = kind;
            this.row1 = row1;
            this.col1 = col1;
            this.row2 = row2;
            this.col2 = col2;
        }

        public dynamic this[object RowIndex]
        {
            get { return ItemAt(RowIndex, null); }
            set { ItemAt(RowIndex, null).Value = value; }
        }

        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get { return ItemAt(RowIndex, ColumnIndex); }
            set { ItemAt(RowIndex, ColumnIndex).Value = value; }
        }

        /// <summary>The whole rows that the range lies in.</summary>
        public Range EntireRow
        {
            get { return new Range(sheet, RangeKind.Rows, row1, 1, row2, Worksheet.MaxColumn); }
        }

        public Font Font
        {
            get { return new Font(this); }
        }

        public Style Style
        {
            get { return new Style(this); }
        }

        public Interior Interior
        {
            get { return new Interior(this); }
        }

        /// <summary>The value of the top-left cell; setting it sets every cell of the range (null empties them).</summary>
        public object Value
        {
            get
            {
                sheet.Sheet.Values.TryGetValue((row1, col1), out object v);
                return v;
            }
            set
            {
                for (int r = row1; r <= row2; r++)
                {
                    for (int c = col1; c <= col2; c++)
                    {
                        if (value == null)
                        {
                            sheet.Sheet.Values.Remove((r, c));
                        }
                        else
                        {
                            sheet.Sheet.Values[(r, c)] = value;
                        }
                    }
                }
            }
        }

        /// <summary>An Excel number format code, such as "##.00".</summary>
        public object NumberFormat
        {
            set { Format(f => f with { NumberFormat = Convert.ToString(value) }); }
        }

        /// <summary>The width of the range's columns, in characters.</summary>
        public double ColumnWidth
        {
            set
            {
                for (int c = col1; c <= col2; c++)
                {
                    sheet.Sheet.ColumnWidths[c] = value;
                }
            }
        }

        /// <summary>The height of the range's rows, in points.</summary>
        public double RowHeight
        {
            set
            {
                for (int r = row1; r <= row2; r++)
                {
                    sheet.Sheet.RowHeights[r] = value;
                }
            }
        }

        /// <summary>Groups the range's rows one outline level deeper (Excel allows 7 levels).</summary>
        public void Group()
        {
            for (int r = row1; r <= row2; r++)
            {
                sheet.Sheet.OutlineLevels.TryGetValue(r, out int level);
                if (level >= 7)
                {
                    throw new COMException("Group method of Range class failed: rows can be grouped 7 levels deep at most.");
                }
                sheet.Sheet.OutlineLevels[r] = level + 1;
            }
        }

        internal void Format(Func<XlsxFormat, XlsxFormat> change)
        {
            if (col1 == 1 && col2 == Worksheet.MaxColumn)
            {
                sheet.Sheet.FormatRows(row1, row2, change);
                return;
            }
            for (int r = row1; r <= row2; r++)
            {
                for (int c = col1; c <= col2; c++)
                {
                    sheet.Sheet.FormatCell(r, c, change);
                }
            }
        }

        private Range ItemAt(object rowIndex, object columnIndex)
        {
            if (columnIndex != null && !(columnIndex is Missing))
            {
                int r = row1 + Convert.ToInt32(rowIndex) - 1;
                int c = col1 + Convert.ToInt32(columnIndex) - 1;
                return new Range(sheet, RangeKind.Cells, r, c, r, c);
            }
            if (kind == RangeKind.Rows && rowIndex is string rows)
            {
                string[] bounds = rows.Split(':');
                int a = int.Parse(bounds[0].Trim());
                int b = int.Parse(bounds[bounds.Length - 1].Trim());
                return new Range(sheet, RangeKind.Rows, Math.Min(a, b), col1, Math.Max(a, b), col2);
            }
            int n = Convert.ToInt32(rowIndex);
            switch (kind)
            {
                case RangeKind.Rows:
                    return new Range(sheet, RangeKind.Rows, row1 + n - 1, col1, row1 + n - 1, col2);
                case RangeKind.Columns:
                    return new Range(sheet, RangeKind.Columns, row1, col1 + n - 1, row2, col1 + n - 1);
                default:
                    int width = col2 - col1 + 1;
                    int row = row1 + (n - 1) / width;
                    int col = col1 + (n - 1) % width;
                    return new Range(sheet, RangeKind.Cells, row, col, row, col);
            }
        }
    }

    public class Font
    {
        private readonly Range range;

        internal Font(Range range)
        {
            this.range = range;
        }

        public bool Bold
        {
            set { range.Format(f => f with { Bold = value }); }
        }
    }

    public class Style
    {
        private readonly Range range;

        internal Style(Range range)
        {
            this.range = range;
        }

        public XlHAlign HorizontalAlignment
        {
            set
            {
                HorizontalAlignmentValues align = value == XlHAlign.xlHAlignCenter ? HorizontalAlignmentValues.Center : HorizontalAlignmentValues.Left;
                range.Format(f => f with { HorizontalAlignment = align });
            }
        }
    }

    public class Interior
    {
        private readonly Range range;

        internal Interior(Range range)
        {
            this.range = range;
        }

        /// <summary>The fill colour as an OLE colour (0x00BBGGRR), as ColorTranslator.ToOle gives it.</summary>
        public object Color
        {
            set
            {
                int ole = Convert.ToInt32(value);
                string argb = string.Format("FF{0:X2}{1:X2}{2:X2}", ole & 0xFF, (ole >> 8) & 0xFF, (ole >> 16) & 0xFF);
                range.Format(f => f with { FillArgb = argb });
            }
        }
    }
}
