// Stand-in for Microsoft.Office.Interop.Excel's Application and Workbooks: Excel itself, a host program
// that cannot be had here. The stand-in keeps the workbooks, sheets, cells and formats that the code
// sets. Making it Visible shows each workbook the way this machine can: the workbook is written as an
// .xlsx file (its saved file, else a new one in the temp folder) and opened with the program the shell
// has for it; where none is, the file stays where it was written.
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        private bool visible;

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; }

        public Workbook ActiveWorkbook { get; internal set; }

        /// <summary>The name of the font that new workbooks' cells are written in.</summary>
        public string StandardFont { get; set; } = "Calibri";

        public bool UserControl { get; set; }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (visible)
                {
                    foreach (Workbook wb in Workbooks.Books)
                    {
                        Show(wb);
                    }
                }
            }
        }

        private static void Show(Workbook wb)
        {
            string path = wb.SavedPath;
            if (path == null)
            {
                string folder = Path.Combine(Path.GetTempPath(), "Excel-" + Path.GetRandomFileName());
                Directory.CreateDirectory(folder);
                path = Path.Combine(folder, wb.Name + ".xlsx");
                wb.Write(path);
            }
            try
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Win32Exception)
            {
                // No program here opens .xlsx files: the workbook stays in its file.
            }
        }
    }

    public class Workbooks
    {
        private readonly Application application;
        private int created;

        internal Workbooks(Application application)
        {
            this.application = application;
        }

        /// <summary>Adds a new workbook of one empty worksheet and makes it the active one (Template names no file here).</summary>
        public Workbook Add(object Template)
        {
            Workbook wb = new Workbook(application, "Book" + (++created));
            Books.Add(wb);
            application.ActiveWorkbook = wb;
            return wb;
        }

        internal List<Workbook> Books { get; } = new List<Workbook>();
    }
}
