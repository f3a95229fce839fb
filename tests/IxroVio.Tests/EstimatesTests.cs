using System;
using System.Globalization;
using System.IO;
using System.Text;
using IxroVio.Data.EMS;
using Xunit;

namespace IxroVio.Tests
{
    // The EMS estimate files are dBase tables: the first commit's DBFReader reads them into a DataTable.
    public class EstimatesTests
    {
        // a dBase III table with the given fields (name, type, length) and records (deleted ones start with '*')
        private static string WriteDbf((string name, char type, byte len)[] fields, string[] records)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            short recordLen = 1;
            foreach (var f in fields) recordLen += f.len;
            w.Write((byte)3); w.Write((byte)124); w.Write((byte)5); w.Write((byte)17);
            w.Write(records.Length);
            w.Write((short)(32 + 32 * fields.Length + 1));
            w.Write(recordLen);
            w.Write(new byte[20]);
            foreach (var f in fields)
            {
                w.Write(Encoding.ASCII.GetBytes(f.name.PadRight(11, '\0')));
                w.Write((byte)f.type);
                w.Write(0);
                w.Write(f.len);
                w.Write(new byte[15]);
            }
            w.Write((byte)13);
            foreach (var r in records) w.Write(Encoding.ASCII.GetBytes(r));
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dbf");
            File.WriteAllBytes(path, ms.ToArray());
            return path;
        }

        [Fact]
        public void EstimateLinesAreReadAndDeletedOnesSkipped()
        {
            string path = WriteDbf(new[] { ("LINE_NO", 'N', (byte)3), ("LINE_DESC", 'C', (byte)12), ("DB_PRICE", 'N', (byte)8) },
                new[] { " " + "1".PadLeft(3) + "Bumper cover" + "120.50".PadLeft(8),
                        "*" + "2".PadLeft(3) + "Old line".PadRight(12) + "10.00".PadLeft(8),
                        " " + "3".PadLeft(3) + "Grille".PadRight(12) + "85".PadLeft(8) });
            try
            {
                var table = DBFReader.ReadDBF(path);
                Assert.Equal(2, table.Rows.Count);
                Assert.Equal(typeof(int), table.Columns["LINE_NO"].DataType);
                Assert.Equal(typeof(decimal), table.Columns["DB_PRICE"].DataType);
                Assert.Equal(1, table.Rows[0]["LINE_NO"]);
                Assert.Equal("Bumper cover", ((string)table.Rows[0]["LINE_DESC"]).Trim());
                Assert.Equal(120.50m, table.Rows[0]["DB_PRICE"]);
                Assert.Equal(3, table.Rows[1]["LINE_NO"]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        // the file's numbers have a dot for their decimals whatever the culture of the machine that reads them
        [Fact]
        public void NumbersAreReadTheSameInACommaDecimalCulture()
        {
            string path = WriteDbf(new[] { ("DB_PRICE", 'N', (byte)8), ("DB_HRS", 'F', (byte)6) }, new[] { " " + "120.50".PadLeft(8) + "1.5".PadLeft(6) });
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var table = DBFReader.ReadDBF(path);
                Assert.Equal(120.50m, table.Rows[0]["DB_PRICE"]);
                Assert.Equal(1.5, table.Rows[0]["DB_HRS"]);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        [Fact]
        public void MissingFileGivesNullAndSaysWhy()
        {
            Assert.Null(DBFReader.ReadDBF("/nonexistent/LINE.DBF"));
            Assert.Contains("wasn't found", DBFReader.LastError);
        }
    }
}
