// Part of the stand-ins for Microsoft.Office.Interop.Excel and SpreadsheetLight (both compile this file):
// the sheets, cell values and formats that a stand-in keeps, and the writer that hands them to
// DocumentFormat.OpenXml to make a real .xlsx file. Strings are written as inline strings, numbers and
// booleans as such, dates as serial numbers with a date format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace XlsxStandIn
{
    /// <summary>The format of a cell or a row.</summary>
    internal sealed record XlsxFormat(
        bool Bold = false,
        HorizontalAlignmentValues? HorizontalAlignment = null,
        string FillArgb = null,
        string FillBackgroundArgb = null,
        string NumberFormat = null)
    {
        public static readonly XlsxFormat Default = new XlsxFormat();
    }

    /// <summary>One sheet: its name, cell values and formats (cells keyed by 1-based row and column).</summary>
    internal sealed class XlsxSheet
    {
        public XlsxSheet(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public Dictionary<(int Row, int Col), object> Values { get; } = new Dictionary<(int Row, int Col), object>();

        public Dictionary<(int Row, int Col), XlsxFormat> CellFormats { get; } = new Dictionary<(int Row, int Col), XlsxFormat>();

        public Dictionary<int, XlsxFormat> RowFormats { get; } = new Dictionary<int, XlsxFormat>();

        public Dictionary<int, double> ColumnWidths { get; } = new Dictionary<int, double>();

        public Dictionary<int, double> RowHeights { get; } = new Dictionary<int, double>();

        public Dictionary<int, int> OutlineLevels { get; } = new Dictionary<int, int>();

        /// <summary>The format a cell shows: its own, else its row's, else the default.</summary>
        public XlsxFormat FormatOf(int row, int col)
        {
            if (CellFormats.TryGetValue((row, col), out XlsxFormat f))
            {
                return f;
            }
            return RowFormats.TryGetValue(row, out f) ? f : XlsxFormat.Default;
        }

        /// <summary>Changes the format of whole rows, and of the cells in them that have formats of their own.</summary>
        public void FormatRows(int firstRow, int lastRow, Func<XlsxFormat, XlsxFormat> change)
        {
            for (int r = firstRow; r <= lastRow; r++)
            {
                RowFormats[r] = change(RowFormats.TryGetValue(r, out XlsxFormat f) ? f : XlsxFormat.Default);
            }
            foreach (var key in CellFormats.Keys.Where(k => k.Row >= firstRow && k.Row <= lastRow).ToList())
            {
                CellFormats[key] = change(CellFormats[key]);
            }
        }

        /// <summary>Changes the format of one cell.</summary>
        public void FormatCell(int row, int col, Func<XlsxFormat, XlsxFormat> change)
        {
            CellFormats[(row, col)] = change(FormatOf(row, col));
        }
    }

    internal static class XlsxWriter
    {
        /// <summary>Writes the sheets, in order, to a new .xlsx file; activeSheet is the index of the sheet it opens on.</summary>
        public static void Save(string path, IList<XlsxSheet> sheets, int activeSheet, string fontName)
        {
            StyleTable styles = new StyleTable(fontName);
            using (SpreadsheetDocument doc = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbookPart = doc.AddWorkbookPart();
                Sheets sheetList = new Sheets();
                workbookPart.Workbook = new Workbook(
                    new BookViews(new WorkbookView { ActiveTab = (uint)activeSheet }),
                    sheetList);
                for (int i = 0; i < sheets.Count; i++)
                {
                    WorksheetPart part = workbookPart.AddNewPart<WorksheetPart>();
                    part.Worksheet = BuildWorksheet(sheets[i], styles, i == activeSheet);
                    sheetList.Append(new Sheet { Id = workbookPart.GetIdOfPart(part), SheetId = (uint)(i + 1), Name = sheets[i].Name });
                }
                WorkbookStylesPart stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
                stylesPart.Stylesheet = styles.Build();
            }
        }

        private static Worksheet BuildWorksheet(XlsxSheet sheet, StyleTable styles, bool selected)
        {
            Worksheet ws = new Worksheet();
            ws.Append(new SheetViews(new SheetView { TabSelected = selected, WorkbookViewId = 0 }));
            int outline = sheet.OutlineLevels.Count > 0 ? sheet.OutlineLevels.Values.Max() : 0;
            SheetFormatProperties format = new SheetFormatProperties { DefaultRowHeight = 15 };
            if (outline > 0)
            {
                format.OutlineLevelRow = (byte)outline;
            }
            ws.Append(format);
            if (sheet.ColumnWidths.Count > 0)
            {
                Columns cols = new Columns();
                foreach (var w in sheet.ColumnWidths.OrderBy(w => w.Key))
                {
                    cols.Append(new Column { Min = (uint)w.Key, Max = (uint)w.Key, Width = w.Value, CustomWidth = true });
                }
                ws.Append(cols);
            }

            var cellKeys = sheet.Values.Keys.Union(sheet.CellFormats.Keys).ToLookup(k => k.Row, k => k.Col);
            var rows = cellKeys.Select(g => g.Key)
                .Union(sheet.RowFormats.Keys).Union(sheet.RowHeights.Keys).Union(sheet.OutlineLevels.Keys)
                .OrderBy(r => r);
            SheetData data = new SheetData();
            foreach (int r in rows)
            {
                Row row = new Row { RowIndex = (uint)r };
                if (sheet.RowFormats.TryGetValue(r, out XlsxFormat rowFormat) && rowFormat != XlsxFormat.Default)
                {
                    row.StyleIndex = styles.Index(rowFormat, null);
                    row.CustomFormat = true;
                }
                if (sheet.RowHeights.TryGetValue(r, out double height))
                {
                    row.Height = height;
                    row.CustomHeight = true;
                }
                if (sheet.OutlineLevels.TryGetValue(r, out int level) && level > 0)
                {
                    row.OutlineLevel = (byte)level;
                }
                foreach (int c in cellKeys[r].Distinct().OrderBy(c => c))
                {
                    sheet.Values.TryGetValue((r, c), out object value);
                    Cell cell = ToCell(value);
                    cell.CellReference = ColumnName(c) + r.ToString(CultureInfo.InvariantCulture);
                    uint style = styles.Index(sheet.FormatOf(r, c), value);
                    if (style != 0)
                    {
                        cell.StyleIndex = style;
                    }
                    row.Append(cell);
                }
                data.Append(row);
            }
            ws.Append(data);
            return ws;
        }

        private static Cell ToCell(object value)
        {
            switch (value)
            {
                case null:
                    return new Cell();
                case string s:
                    return InlineText(s);
                case bool b:
                    return new Cell { DataType = CellValues.Boolean, CellValue = new CellValue(b ? "1" : "0") };
                case DateTime d:
                    return new Cell { CellValue = new CellValue(d.ToOADate().ToString("R", CultureInfo.InvariantCulture)) };
                case double x when double.IsNaN(x) || double.IsInfinity(x):
                    return InlineText(x.ToString(CultureInfo.InvariantCulture));
                case float x when float.IsNaN(x) || float.IsInfinity(x):
                    return InlineText(x.ToString(CultureInfo.InvariantCulture));
                case byte _:
                case sbyte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                case ulong _:
                case float _:
                case double _:
                case decimal _:
                    return new Cell { CellValue = new CellValue(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture)) };
                default:
                    return InlineText(value.ToString());
            }
        }

        private static Cell InlineText(string s)
        {
            return new Cell
            {
                DataType = CellValues.InlineString,
                InlineString = new InlineString(new Text(s) { Space = SpaceProcessingModeValues.Preserve }),
            };
        }

        /// <summary>1 → A, 27 → AA.</summary>
        public static string ColumnName(int col)
        {
            string name = "";
            for (; col > 0; col = (col - 1) / 26)
            {
                name = (char)('A' + (col - 1) % 26) + name;
            }
            return name;
        }

        /// <summary>The fonts, fills, number formats and cell formats of a workbook, each stored once.</summary>
        private sealed class StyleTable
        {
            private const uint DateFormat = 14;      // m/d/yyyy
            private const uint DateTimeFormat = 22;  // m/d/yyyy h:mm

            private readonly string fontName;
            private readonly List<(string Fg, string Bg)> fills = new List<(string Fg, string Bg)> { (null, null), (null, null) };
            private readonly List<string> numberFormats = new List<string>();
            private readonly List<(uint Font, uint Fill, uint NumFmt, HorizontalAlignmentValues? Align)> xfs =
                new List<(uint Font, uint Fill, uint NumFmt, HorizontalAlignmentValues? Align)> { (0, 0, 0, null) };

            public StyleTable(string fontName)
            {
                this.fontName = string.IsNullOrEmpty(fontName) ? "Calibri" : fontName;
            }

            /// <summary>The cellXfs index for a format; a date value without a number format of its own gets a date format.</summary>
            public uint Index(XlsxFormat f, object value)
            {
                uint numFmt = 0;
                if (f.NumberFormat != null && f.NumberFormat != "General")
                {
                    int i = numberFormats.IndexOf(f.NumberFormat);
                    if (i < 0)
                    {
                        numberFormats.Add(f.NumberFormat);
                        i = numberFormats.Count - 1;
                    }
                    numFmt = (uint)(164 + i);
                }
                else if (value is DateTime d)
                {
                    numFmt = d.TimeOfDay == TimeSpan.Zero ? DateFormat : DateTimeFormat;
                }
                uint fill = 0;
                if (f.FillArgb != null || f.FillBackgroundArgb != null)
                {
                    int i = fills.IndexOf((f.FillArgb, f.FillBackgroundArgb), 2);
                    if (i < 0)
                    {
                        fills.Add((f.FillArgb, f.FillBackgroundArgb));
                        i = fills.Count - 1;
                    }
                    fill = (uint)i;
                }
                var xf = (f.Bold ? 1u : 0u, fill, numFmt, f.HorizontalAlignment);
                int x = xfs.IndexOf(xf);
                if (x < 0)
                {
                    xfs.Add(xf);
                    x = xfs.Count - 1;
                }
                return (uint)x;
            }

            public Stylesheet Build()
            {
                Stylesheet sheet = new Stylesheet();
                if (numberFormats.Count > 0)
                {
                    NumberingFormats nf = new NumberingFormats { Count = (uint)numberFormats.Count };
                    for (int i = 0; i < numberFormats.Count; i++)
                    {
                        nf.Append(new NumberingFormat { NumberFormatId = (uint)(164 + i), FormatCode = numberFormats[i] });
                    }
                    sheet.Append(nf);
                }
                sheet.Append(new Fonts(Font(false), Font(true)) { Count = 2 });
                Fills fillList = new Fills { Count = (uint)fills.Count };
                fillList.Append(new Fill(new PatternFill { PatternType = PatternValues.None }));
                fillList.Append(new Fill(new PatternFill { PatternType = PatternValues.Gray125 }));
                foreach (var f in fills.Skip(2))
                {
                    PatternFill p = new PatternFill { PatternType = PatternValues.Solid };
                    if (f.Fg != null)
                    {
                        p.Append(new ForegroundColor { Rgb = f.Fg });
                    }
                    if (f.Bg != null)
                    {
                        p.Append(new BackgroundColor { Rgb = f.Bg });
                    }
                    fillList.Append(new Fill(p));
                }
                sheet.Append(fillList);
                sheet.Append(new Borders(new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder())) { Count = 1 });
                sheet.Append(new CellStyleFormats(new CellFormat { NumberFormatId = 0, FontId = 0, FillId = 0, BorderId = 0 }) { Count = 1 });
                CellFormats cellFormats = new CellFormats { Count = (uint)xfs.Count };
                foreach (var xf in xfs)
                {
                    CellFormat cf = new CellFormat { NumberFormatId = xf.NumFmt, FontId = xf.Font, FillId = xf.Fill, BorderId = 0, FormatId = 0 };
                    if (xf.NumFmt != 0)
                    {
                        cf.ApplyNumberFormat = true;
                    }
                    if (xf.Font != 0)
                    {
                        cf.ApplyFont = true;
                    }
                    if (xf.Fill != 0)
                    {
                        cf.ApplyFill = true;
                    }
                    if (xf.Align.HasValue)
                    {
                        cf.ApplyAlignment = true;
                        cf.Append(new Alignment { Horizontal = xf.Align.Value });
                    }
                    cellFormats.Append(cf);
                }
                sheet.Append(cellFormats);
                sheet.Append(new CellStyles(new CellStyle { Name = "Normal", FormatId = 0, BuiltinId = 0 }) { Count = 1 });
                return sheet;
            }

            private Font Font(bool bold)
            {
                Font font = new Font();
                if (bold)
                {
                    font.Append(new Bold());
                }
                font.Append(new FontSize { Val = 11 });
                font.Append(new FontName { Val = fontName });
                return font;
            }
        }
    }
}
