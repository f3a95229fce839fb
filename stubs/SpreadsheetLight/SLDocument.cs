// Stand-in for SpreadsheetLight's SLDocument: a workbook built in memory, one worksheet selected at a
// time, that keeps the cell values, column widths and row styles it is given and, on SaveAs, hands them
// to DocumentFormat.OpenXml as an .xlsx file. A new document has one worksheet, "Sheet1"; AddWorksheet
// appends one and selects it.
using System;
using System.Collections.Generic;
using System.Linq;
using XlsxStandIn;

namespace SpreadsheetLight
{
    public class SLDocument : IDisposable
    {
        public const string DefaultFirstSheetName = "Sheet1";

        private readonly List<XlsxSheet> sheets = new List<XlsxSheet>();
        private XlsxSheet selected;

        public SLDocument()
        {
            selected = new XlsxSheet(DefaultFirstSheetName);
            sheets.Add(selected);
        }

        public bool SetCellValue(int RowIndex, int ColumnIndex, string Data)
        {
            return SetValue(RowIndex, ColumnIndex, Data);
        }

        public bool SetCellValue(int RowIndex, int ColumnIndex, int Data)
        {
            return SetValue(RowIndex, ColumnIndex, Data);
        }

        /// <summary>Sets the width of a column of the selected worksheet, in characters.</summary>
        public bool SetColumnWidth(int ColumnIndex, double ColumnWidth)
        {
            if (ColumnIndex < 1 || ColumnIndex > 16384)
            {
                return false;
            }
            selected.ColumnWidths[ColumnIndex] = ColumnWidth;
            return true;
        }

        /// <summary>Gives a style to a row of the selected worksheet and to the cells already in it.</summary>
        public bool SetRowStyle(int RowIndex, SLStyle RowStyle)
        {
            if (RowIndex < 1 || RowIndex > 1048576)
            {
                return false;
            }
            selected.FormatRows(RowIndex, RowIndex, RowStyle.ApplyTo);
            return true;
        }

        public SLStyle CreateStyle()
        {
            return new SLStyle();
        }

        public bool RenameWorksheet(string ExistingWorksheetName, string NewWorksheetName)
        {
            XlsxSheet sheet = Find(ExistingWorksheetName);
            if (sheet == null || string.IsNullOrEmpty(NewWorksheetName) || (Find(NewWorksheetName) is XlsxSheet other && other != sheet))
            {
                return false;
            }
            sheet.Name = NewWorksheetName;
            return true;
        }

        public bool AddWorksheet(string WorksheetName)
        {
            if (string.IsNullOrEmpty(WorksheetName) || Find(WorksheetName) != null)
            {
                return false;
            }
            selected = new XlsxSheet(WorksheetName);
            sheets.Add(selected);
            return true;
        }

        public void SaveAs(string FileName)
        {
            XlsxWriter.Save(FileName, sheets, sheets.IndexOf(selected), null);
        }

        public void Dispose()
        {
            sheets.Clear();
        }

        private bool SetValue(int row, int col, object value)
        {
            if (row < 1 || row > 1048576 || col < 1 || col > 16384)
            {
                return false;
            }
            selected.Values[(row, col)] = value;
            return true;
        }

        private XlsxSheet Find(string name)
        {
            return sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
