using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace IxroVio.Data.EMS
{
    public sealed class DBFReader
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct DBFHeader
        {
            public byte version;
            public byte updateYear;
            public byte updateMonth;
            public byte updateDay;
            public int numRecords;
            public short headerLen;
            public short recordLen;
            public short reserved1;
            public byte incompleteTrans;
            public byte encryptionFlag;
            public int reserved2;
            public long reserved3;
            public byte MDX;
            public byte language;
            public short reserved4;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct FieldDescriptor
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public String fieldName;
            public char fieldType;
            public int address;
            public byte fieldLen;
            public byte count;
            public short reserved1;
            public byte workArea;
            public short reserved2;
            public byte flag;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] reserved3;
            public byte indexFlag;
        };

        public static string LastError { get; private set; }

        public static DataTable ReadDBF(string dbfFile)
        {
            var decimalFields = new System.Collections.Generic.List<string>()
                {"DB_PRICE", "ACT_PRICE", "PRT_DSMK_P", "PRT_DSMK_M", "DB_HRS", "MOD_LB_HRS", "LBR_AMT", "MISC_AMT", "BETT_PCTG", "BETT_AMT"};

            Thread.Sleep(30);
            LastError = string.Empty;
            if (!File.Exists(dbfFile))
            {
                LastError = string.Format("DbfReader: file '{0}' wasn't found", dbfFile);
                return null;
            }

            string str = "";
            DataTable table = new DataTable();
            try
            {
                BinaryReader reader = new BinaryReader(File.OpenRead(dbfFile));
                try
                {
                    // Read the header into a buffer
                    GCHandle handle = GCHandle.Alloc(reader.ReadBytes(Marshal.SizeOf(typeof(DBFHeader))), GCHandleType.Pinned);

                    // Marshall the header into a DBFHeader structure
                    DBFHeader header = (DBFHeader)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(DBFHeader));
                    handle.Free();

                    // Read in all the field descriptors. Per the spec, 13 (0D) marks the end of the field descriptors
                    ArrayList fields = new ArrayList();
                    while ((13 != reader.PeekChar()))
                    {
                        handle = GCHandle.Alloc(reader.ReadBytes(Marshal.SizeOf(typeof(FieldDescriptor))), GCHandleType.Pinned);
                        fields.Add((FieldDescriptor)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FieldDescriptor)));
                        handle.Free();
                    }

                    // Read in the first row of records, we need this to help determine column types below
                    ((FileStream)reader.BaseStream).Seek(header.headerLen + 1, SeekOrigin.Begin);
                    BinaryReader recordReader = new BinaryReader(new MemoryStream(reader.ReadBytes(header.recordLen)));


                    // Create the columns for our table using the field info from the header, we also use
                    // the first row of data currently in the reader to help determine column types
                    DataColumn column = null;
                    foreach (FieldDescriptor field in fields)
                    {
                        // NOTE: for ascii chars we must read bytes and then convert them using the ASCII class, we do not use reader.ReadChars() !
                        // The recordReader.ReadChars() method implements a UTF8 decode that will cause unicode chars to be read upto 4 bytes for a
                        // single character. Thus the values in the stream will get out of sync with the fields getting read in. Only use UTF8 decoding
                        // when you are using an xBase version other than 3 that supports unicode chars.
                        str = Encoding.ASCII.GetString(recordReader.ReadBytes(field.fieldLen));
                        switch (field.fieldType)
                        {
                            case 'N': // Number
                                if (str.IndexOf(".") > -1 || decimalFields.Contains(field.fieldName.Trim()))
                                {
                                    column = new DataColumn(field.fieldName, typeof(decimal));
                                }
                                else
                                {
                                    column = new DataColumn(field.fieldName, typeof(int));
                                }
                                break;
                            case 'C': // String
                                column = new DataColumn(field.fieldName, typeof(string));
                                break;
                            case 'T':
                                column = new DataColumn(field.fieldName, typeof(DateTime));
                                break;
                            case 'D': // Date (YYYYMMDD)
                                column = new DataColumn(field.fieldName, typeof(DateTime));
                                break;
                            case 'L': // Boolean (Y/N)
                                column = new DataColumn(field.fieldName, typeof(bool));
                                break;
                            case 'F': // Float
                                column = new DataColumn(field.fieldName, typeof(double));
                                break;
                            case 'M': // Memo
                                column = new DataColumn(field.fieldName, typeof(string));
                                break;
                            default:
                                column = new DataColumn(field.fieldName, typeof(string));
                                break;
                        }
                        table.Columns.Add(column);
                    }

                    // Skip past the end of the header.
                    ((FileStream)reader.BaseStream).Seek(header.headerLen, SeekOrigin.Begin);

                    // Read in all the records
                    for (int counter = 0; counter <= header.numRecords - 1; counter++)
                    {
                        // First we'll read the entire record into a buffer and then read each field from the buffer
                        // This helps account for any extra space at the end of each record and probably performs better
                        recordReader = new BinaryReader(new MemoryStream(reader.ReadBytes(header.recordLen)));

                        // All dbf field records begin with a deleted flag field. Deleted - 0x2A (asterisk) else 0x20 (space)
                        if (recordReader.ReadChar() == '*')
                            continue;  // Deleted record, goto the next record.
                        else
                        {
                            int i = 0;
                            DataRow row = table.NewRow();

                            // Loop through each field in a record
                            foreach (FieldDescriptor field in fields)
                            {
                                try
                                {
                                    switch (field.fieldType)
                                    {
                                        case 'N': // Number
                                            str = UTF8Encoding.UTF8.GetString(recordReader.ReadBytes(field.fieldLen));
                                            if (IsNumber(str))
                                            {
                                                if (str.IndexOf(".") > -1)
                                                {
                                                    if (decimal.TryParse(str.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal d))
                                                    {
                                                        row[i] = d;
                                                    }
                                                    else
                                                    {
                                                        decimal.TryParse(str.Replace(".", ",").Trim(), out decimal d2);
                                                        row[i] = d2;
                                                    }
                                                }
                                                else
                                                {
                                                    row[i] = int.Parse(str);
                                                }
                                            }
                                            else
                                            {
                                                row[i] = 0;  // Need a 0 if we get an invalid number
                                            }
                                            break;
                                        case 'C': // String
                                            row[i] = Encoding.ASCII.GetString(recordReader.ReadBytes(field.fieldLen));
                                            break;
                                        case 'D': // Date
                                            string year = Encoding.ASCII.GetString(recordReader.ReadBytes(4));
                                            string month = Encoding.ASCII.GetString(recordReader.ReadBytes(2));
                                            string day = Encoding.ASCII.GetString(recordReader.ReadBytes(2));
                                            row[i] = DBNull.Value;
                                            try
                                            {
                                                if (IsNumber(year) && IsNumber(month) && IsNumber(day) && int.Parse(year) > 1900)
                                                {
                                                    row[i] = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
                                                }
                                            }
                                            catch
                                            {
                                                // An invalid year/month/day will cause exceptions in the structure above
                                                // we just want to gobble up the exception and continue because we 
                                                // have set the column value to DBNull.Value above
                                            }
                                            break;
                                        case 'T':
                                            int julianDay = recordReader.ReadInt32();
                                            Int64 miliseconds = recordReader.ReadInt32() * Convert.ToInt64(10000);
                                            row[i] = JulianToDateTime(julianDay).AddTicks(miliseconds);
                                            break;
                                        case 'L': // Boolean
                                            byte val = recordReader.ReadByte();
                                            if ((val == 89) || (val == 84))
                                            {
                                                row[i] = true;
                                            }
                                            else
                                            {
                                                row[i] = false;
                                            }
                                            break;
                                        case 'F': // Float
                                            str = Encoding.ASCII.GetString(recordReader.ReadBytes(field.fieldLen));
                                            if (IsNumber(str))
                                            {
                                                row[i] = Double.Parse(str, CultureInfo.InvariantCulture);
                                            }
                                            else
                                            {
                                                row[i] = 0.0F;  // Need a 0 if we get an invalid float
                                            }
                                            break;
                                        case 'M': // Memo
                                            string mblk = Encoding.ASCII.GetString(recordReader.ReadBytes(field.fieldLen));
                                            string blkdata = string.Empty;

                                            int blkno = 0;
                                            if (int.TryParse(mblk, out blkno))
                                            {
                                                string dbtfilename = Path.Combine(Path.GetDirectoryName(dbfFile), Path.GetFileNameWithoutExtension(dbfFile) + ".dbt");
                                                try
                                                {
                                                    blkdata = GetMemoField(blkno, dbtfilename);
                                                    row[i] = blkdata;
                                                }
                                                catch (Exception)
                                                {
                                                }
                                            }
                                            break;
                                        default:
                                            row[i] = Encoding.ASCII.GetString(recordReader.ReadBytes(field.fieldLen));
                                            break;
                                    }
                                }
                                catch (Exception)
                                {
                                    // Currently we gobble up any exceptions when reading the individual fields of the record
                                }
                                ++i; // Increment our counter.
                            }
                            recordReader.Close(); // Close the buffered record reader.
                            table.Rows.Add(row);
                        }
                    }
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Dispose();
                    }
                }
            }
            catch (Exception exception)
            {
                // We can set this static string to get some additional error information that we may want to display
                LastError = "DbfReader: error during file preadeing : " + exception.Message;
            }

            return table;
        }

        private static string GetMemoField(int blockIndex, string dbtFile)
        {
            byte[] fileBytes = File.ReadAllBytes(dbtFile);
            int startingLoc = (blockIndex * 512);
            Int16 blocklen = BitConverter.ToInt16(fileBytes, (startingLoc + 4));
            StringBuilder res = new StringBuilder();
            for (int i = 0; i < blocklen; i++)
            {
                res.Append((char)fileBytes[startingLoc + 8 + i]);
            }

            return res.ToString();
        }

        public static bool IsNumber(string numberString)
        {
            // All characters must be digits, spaces or a single decimal point
            char[] chars = numberString.ToCharArray();
            int validChars = 0;
            int decimalCount = 0;
            int spaceCount = 0;
            foreach (char c in chars)
            {
                if (c >= '0' && c <= '9')
                    ++validChars;
                else if (c == '.')
                    ++decimalCount;
                else if (c == ' ')
                    ++spaceCount;
                else
                    return false;
            }
            return (validChars > 0 && decimalCount < 2);
        }

        private static DateTime JulianToDateTime(Int64 lJDN)
        {
            double p = Convert.ToDouble(lJDN) + 68569;
            double q = 0;
            double r = 0;
            double s = 0;
            double t = 0;
            double u = 0;
            double m = 0;
            double v = 0;
            double w = 0;
            double x = 0;
            q = Math.Floor(4 * p / 146097);
            r = p - Math.Floor(((double)(146097 * q) + 3) / 4);
            s = Math.Floor(4000 * (r + 1) / 1461001);
            t = r - Math.Floor((double)(1461 * s) / 4) + 31;
            u = Math.Floor(80 * t / 2447);
            m = t - Math.Floor((double)(2447 * u) / 80);
            v = Math.Floor(u / 11);
            w = u + 2 - 12 * v;
            x = 100 * (q - 49) + s + v;

            return new DateTime(Convert.ToInt32(x), Convert.ToInt32(w), Convert.ToInt32(m));
        }
    }
}
