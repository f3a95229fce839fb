// Stand-in for Microsoft.Office.Interop.Excel's Workbook and its Sheets (Worksheets): the workbook keeps
// its worksheets in tab order and, on SaveAs, hands them to DocumentFormat.OpenXml as an .xlsx file.
using System;
using System.Collections.Generic;
using System.Linq;
using XlsxStandIn;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbook
    {
        private readonly Application application;

        internal Workbook(Application application, string name)
        {
            this.application = application;
            Name = name;
            Worksheets = new Sheets(this);
            Worksheets.AddSheet();
        }

        internal string Name { get; }

        public Sheets Worksheets { get; }

        /// <summary>The file the workbook was last saved to; null while it has none.</summary>
        internal string SavedPath { get; private set; }

        /// <summary>Saves the workbook as an .xlsx file (the Excel 2007+ format) under the given name.</summary>
        public void SaveAs(object Filename)
        {
            string path = Convert.ToString(Filename);
            Write(path);
            SavedPath = path;
        }

        internal void Write(string path)
        {
            List<Worksheet> list = Worksheets.List;
            XlsxWriter.Save(path, list.Select(s => s.Sheet).ToList(), list.IndexOf(Worksheets.Active), application.StandardFont);
        }
    }

    public class Sheets
    {
        private readonly Workbook workbook;
        private int created;

        internal Sheets(Workbook workbook)
        {
            this.workbook = workbook;
        }

        internal List<Worksheet> List { get; } = new List<Worksheet>();

        internal Worksheet Active { get; private set; }

        /// <summary>
        /// Adds a new worksheet before the active sheet and makes it the active one; returns it. The arguments
        /// (where to put it, how many, of which kind) are left out by the callers: one worksheet, before the active sheet.
        /// </summary>
        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            return AddSheet();
        }

        internal Worksheet AddSheet()
        {
            Worksheet ws = new Worksheet(workbook, "Sheet" + (++created));
            List.Insert(Active == null ? 0 : List.IndexOf(Active), ws);
            Active = ws;
            return ws;
        }
    }
}
