/*
 * Reads a dBase-format file into memory and writes DataTables out as dBase tables. Reading happens
 * entirely in the constructor. CopyToDbf places a .dbf-named copy of the input, whatever its
 * extension, where the driver can see it. With a temp directory it also copies the .dbt companion.
 * GetDataTable loads the copy through the ODBC dBase driver into dt1 and deletes the working
 * copies. WriteTable then turns each row into a column-name-to-string dictionary in Table. Writing
 * goes through static methods: DataSetIntoDBF issues CREATE TABLE and INSERT statements over Jet
 * OLE DB, and GetEnv, GetVEH and GetAd1 build one-row template tables for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows;
using System.Data.OleDb;
using System.Data.Odbc;

namespace IxroVio.Data.EMS
{
    public class NewDBFReader
    {
        /// <summary>
        /// path is the directory holding the working .dbf, ending in a separator, and is passed as
        /// the ODBC SourceDB. fname is that file's name and serves as the table name. tmpPath, when
        /// set, is where working copies go.
        /// </summary>
        public string path, fname, tmpPath;
        /// <summary>
        /// Filled by GetDataTable; stays empty if copying or reading fails.
        /// </summary>
        public DataTable dt1 = new DataTable();
        /// <summary>
        /// Set true only after the ODBC load finishes without an exception.
        /// </summary>
        public bool isRead;
        /// <summary>
        /// Incremented once per row by WriteTable, so after the constructor it equals
        /// dt1.Rows.Count.
        /// </summary>
        public int CountRows;
        /// <summary>
        /// Path of the copied .dbt file; null unless tmpPath is set and a .dbt with the same base
        /// name sits next to the source.
        /// </summary>
        public string DBTFile;
        /// <summary>
        /// True when no temp directory is used and the source already has a .dbf name, so the
        /// source itself is read and never deleted.
        /// </summary>
        private bool keepSource;
        /// <summary>
        /// Once row 0 is converted, this is the same dictionary object as Table[0]; it stays empty
        /// when there are no rows.
        /// </summary>
        public Dictionary<string, string> FirstRow = new Dictionary<string, string>();
        /// <summary>
        /// One dictionary per row of dt1, in row order, mapping each column name to the value's
        /// string form or to null.
        /// </summary>
        public List<Dictionary<string, string>> Table = new List<Dictionary<string, string>> ();

        /// <summary>
        /// A failed copy skips loading, leaving dt1 and Table empty, isRead false and CountRows 0.
        /// </summary>
        public NewDBFReader(string _file, string tmpDir = null)
        {          
            if (tmpDir != null)
                tmpPath = tmpDir;
            if (CopyToDbf(_file)) {
                GetDataTable();
                WriteTable();
            }
        }

        public bool CopyToDbf(string file)
        {
            // Runs outside the try below, so a failure to create the temp directory propagates out
            // of the constructor instead of returning false.
            if(tmpPath != null && !Directory.Exists(tmpPath))
                Directory.CreateDirectory(tmpPath);

            try 
            {
                FileInfo fileTestDECODED = new FileInfo(file);
                string fileName = fileTestDECODED.FullName;
                string toFileName = null;

                if(tmpPath != null) {
                    // Same base name with the extension swapped, so claim.env becomes claim.dbf
                    // inside tmpPath. path keeps a trailing separator because the driver is given
                    // the directory, not the file.
                    toFileName = System.IO.Path.Combine(tmpPath, fileTestDECODED.Name.Replace(fileTestDECODED.Extension, ".dbf"));
                    path = tmpPath + System.IO.Path.DirectorySeparatorChar; 
                }
                else {
                    // The copy sits next to the source. When the source already ends in .dbf (in
                    // any case) the two names match, and keepSource stops the source being deleted
                    // or copied onto itself.
                    toFileName = fileTestDECODED.FullName.Replace(fileTestDECODED.Extension, ".dbf");
                    keepSource = string.Equals(toFileName, fileName, StringComparison.OrdinalIgnoreCase);
                    path = fileTestDECODED.Directory.FullName + System.IO.Path.DirectorySeparatorChar;
                }
                string fileDest = fileTestDECODED.Name.Replace(fileTestDECODED.Extension,".dbf");               
                // An existing file with the working name is removed first because File.Copy
                // without overwrite fails on an existing target. When keepSource is set, that file
                // is the source and stays.
                if (File.Exists(toFileName))                                      
                    if (!keepSource) File.Delete(toFileName);
                
                // The .dbt companion is copied only in the temp-directory case, next to the
                // working .dbf and under the matching name.
                if(tmpPath != null && File.Exists(fileName.Replace(fileTestDECODED.Extension, ".dbt"))) {
                    DBTFile = System.IO.Path.Combine(tmpPath, fileTestDECODED.Name.Replace(fileTestDECODED.Extension, ".dbt"));
                    File.Copy(fileName.Replace(fileTestDECODED.Extension, ".dbt"), DBTFile);
                }
                if (!keepSource) File.Copy(fileName, toFileName);
                fname = fileDest;
                return true;
            }
            catch {
                // Any exception from the file operations in the try lands here, so the constructor
                // skips reading.
                return false;
            }
        }

        public void GetDataTable()
        {
            // Computed before the load so the working copy can be removed even when reading fails.
            string fileToRemove = Path.Combine(path, fname);
            try
            {
                OdbcConnection conn = new OdbcConnection();
                // SourceDB is the directory; the table inside it is chosen by name in the query
                // below.
                conn.ConnectionString = "Driver={Microsoft dBase Driver (*.dbf)};SourceType=DBF;SourceDB=" + path + ";Exclusive=No; NULL=NO;DELETED=NO;BACKGROUNDFETCH=NO;";
                conn.Open();
                OdbcCommand cmd = conn.CreateCommand();
                // The bracketed fname, for example [claim.dbf], names the table, extension
                // included.
                cmd.CommandText = "SELECT * FROM [" + fname + "]";
                // DataTable.Load takes column names and types from the reader's schema.
                dt1.Load(cmd.ExecuteReader());
                conn.Close();
                isRead = true;                
            }
            catch {
            }
            // Read errors are swallowed above, so cleanup runs whether or not the load worked.
            // Each delete has its own try, so a failure in one does not skip the other.
            try {
                if (!keepSource) File.Delete(fileToRemove);
            }
            catch { }
            try {
                // When no .dbt was copied DBTFile is null; File.Delete then throws
                // ArgumentNullException, which the empty catch absorbs.
                File.Delete(DBTFile);
            }
            catch { }
        }

        /// <summary>
        /// Converts row index of dt1 into a dictionary and appends it to Table; index must be a
        /// valid row or the indexer throws. DBNull becomes null, and other values go through
        /// Convert.ToString, so a DateTime becomes text in the current culture's format.
        /// </summary>
        public void GetListData(int index)
        {
            Dictionary<string, string> row = new Dictionary<string, string>();
            for (int i = 0; i < dt1.Columns.Count; i++)
            {                
                string columnName = dt1.Columns[i].ColumnName;
                object rawValue = dt1.Rows[index][columnName];
                string columnValue = rawValue == DBNull.Value ? null : Convert.ToString(rawValue);
                row.Add(columnName, columnValue);
            }
            // Row 0 is also exposed as FirstRow, sharing the same dictionary.
            if (index == 0)
                FirstRow = row;
            Table.Add(row);
        }

        /// <summary>
        /// Calling this again appends every row a second time and adds to CountRows again.
        /// </summary>
        public void WriteTable() {
            for(int i=0; i < dt1.Rows.Count; i++) {
                GetListData(i);
                CountRows++;
            }
        }

        /// <summary>
        /// Writes dataSet as a new dBase table named fileName in directory Path, replacing any
        /// existing fileName.dbf there. Column types are mapped to dBase SQL types, but every value
        /// is inserted as a quoted string literal whatever its type. Exceptions from Jet reach the
        /// caller unchanged.
        /// </summary>
        public static void  DataSetIntoDBF(string Path,string fileName,DataTable dataSet)
        {
            ArrayList columnsList = new ArrayList();
            // Removed first so CREATE TABLE does not meet an existing table of that name.
            if (File.Exists(Path + "\\" + fileName + ".dbf"))
            {
                File.Delete(Path + "\\" + fileName + ".dbf");
            }
            string strCreate = "create table " + fileName + " (";


            foreach (DataColumn column in dataSet.Columns)
            {                
                string dataColumnName = column.ColumnName;
                string dataColumnType = column.DataType.ToString();
               
                // Maps string to varchar(128), bool to varchar(10) so True or False fit as text,
                // and int, double and DateTime to their dBase types. Any other type puts its full
                // .NET name, such as System.Decimal, into the statement unchanged.
                switch (dataColumnType)
                {
                    case "System.String":
                        dataColumnType = "varchar(128)";
                        break;
                    case "System.Boolean":
                        dataColumnType = "varchar(10)";
                        break;
                    case "System.Int32":
                        dataColumnType = "int";
                        break;
                    case "System.Double":
                        dataColumnType = "Double";
                        break;
                    case "System.DateTime":
                        dataColumnType = "TimeStamp";
                        break;
                    default:
                        break;
                }
                // Each column adds text like "[STATUS] varchar(10),"; columnsList keeps the names
                // in the same order for the INSERT values.
                strCreate += "[" + dataColumnName + "] " + dataColumnType + ",";
                columnsList.Add(dataColumnName);
            }
            // Drops the trailing comma and closes the column list.
            strCreate = strCreate.Substring(0, strCreate.Length - 1) + ")";
          
            try
            {
                // Jet opens the directory as a dBASE IV database, so fileName is both the table
                // name and the .dbf file name.
                OleDbConnection myOleDbConnection = new OleDbConnection(GetConnection(Path));
                OleDbCommand myOleDbCommand = new OleDbCommand();
                myOleDbCommand.Connection = myOleDbConnection;
                myOleDbConnection.Open();
                myOleDbCommand.CommandText = strCreate;
                myOleDbCommand.ExecuteNonQuery();
               
                foreach (DataRow dataRow in dataSet.Rows)
                {
                    // One INSERT per row, with values in column order. DBNull.ToString() gives an
                    // empty string, so unset cells are inserted as ''.
                    string insert = "insert into " + fileName + " values(";
                    for (int i = 0; i < columnsList.Count; i++)
                    {
                        // Single quotes are doubled, so O'Brien becomes 'O''Brien' and the literal
                        // stays intact.
                        insert += "'" + ReplaceEscape(dataRow[columnsList[i].ToString()].ToString()) + "',";
                    }
                    insert = insert.Substring(0, insert.Length - 1) + ")";
                    myOleDbCommand.CommandText = insert;
                    myOleDbCommand.ExecuteNonQuery();
                }
             
                myOleDbConnection.Close();
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the Jet OLE DB string with the directory as Data Source and dBASE IV as the file
        /// format.
        /// </summary>
        static string GetConnection(string path) {
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Extended Properties=dBASE IV;";
        }

        /// <summary>
        /// Doubles each single quote for use inside a SQL string literal; str must not be null.
        /// </summary>
        public static string ReplaceEscape(string str)
        {
            str = str.Replace("'", "''");
            return str;
        }

        /// <summary>
        /// Writes three template tables to a fixed directory and base name. Each DataSetIntoDBF
        /// call deletes the previous fileName.dbf, so each copy to .env, .veh or .ad1 must happen
        /// before the next call. File.Copy throws if those targets already exist.
        /// </summary>
        public static void TestSave()
        {
            string Path = "D:\\\\111";
            string fileName = "15435";
           DataTable dt = GetEnv();
            DataSetIntoDBF(Path, fileName, dt);
            File.Copy(System.IO.Path.Combine(Path, fileName + ".dbf"), System.IO.Path.Combine(Path, fileName + ".env"));

            dt = GetVEH();
            DataSetIntoDBF(Path, fileName, dt);
            File.Copy(System.IO.Path.Combine(Path, fileName + ".dbf"), System.IO.Path.Combine(Path, fileName + ".veh"));

            dt = GetAd1();
            DataSetIntoDBF(Path, fileName, dt);
            File.Copy(System.IO.Path.Combine(Path, fileName + ".dbf"), System.IO.Path.Combine(Path, fileName + ".ad1"));
        }
        /// <summary>
        /// Builds a one-row template with 25 columns. The row is filled by position, so the indexes
        /// below depend on column order: 3, 14 and 16 are the DateTime columns, and 13 and 18 to 23
        /// are the bool columns.
        /// </summary>
        public static DataTable GetEnv()
        {
            DataTable t = new DataTable();
            t.Columns.Add(new DataColumn("EST_SYSTEM", typeof(string)));
            t.Columns.Add(new DataColumn("SW_VERSION", typeof(string)));
            t.Columns.Add(new DataColumn("DB_VERSION", typeof(string)));
            t.Columns.Add(new DataColumn("DB_DATE", typeof(DateTime)));
            t.Columns.Add(new DataColumn("UNQFILE_ID", typeof(string)));
            t.Columns.Add(new DataColumn("RO_ID", typeof(string)));
            t.Columns.Add(new DataColumn("ESTFILE_ID", typeof(string)));
            t.Columns.Add(new DataColumn("SUPP_NO", typeof(string)));
            t.Columns.Add(new DataColumn("EST_CTRY", typeof(string)));
            t.Columns.Add(new DataColumn("TOP_SECRET", typeof(string)));
            t.Columns.Add(new DataColumn("H_TRANS_ID", typeof(string)));
            t.Columns.Add(new DataColumn("H_CTRL_NO", typeof(string)));
            t.Columns.Add(new DataColumn("TRANS_TYPE", typeof(string)));
            t.Columns.Add(new DataColumn("STATUS", typeof(bool)));
            t.Columns.Add(new DataColumn("CREATE_DT", typeof(DateTime)));
            t.Columns.Add(new DataColumn("CREATE_TM", typeof(string)));
            t.Columns.Add(new DataColumn("TRANSMT_DT", typeof(DateTime)));
            t.Columns.Add(new DataColumn("TRANSMT_TM", typeof(string)));
            t.Columns.Add(new DataColumn("INCL_ADMIN", typeof(bool)));
            t.Columns.Add(new DataColumn("INCL_VEH", typeof(bool)));
            t.Columns.Add(new DataColumn("INCL_EST", typeof(bool)));
            t.Columns.Add(new DataColumn("INCL_PROFL", typeof(bool)));
            t.Columns.Add(new DataColumn("INCL_TOTAL", typeof(bool)));
            t.Columns.Add(new DataColumn("INCL_VENDR", typeof(bool)));
            t.Columns.Add(new DataColumn("EMS_VER", typeof(string)));


            // InsertAt with the current count appends, so on this empty table the new row becomes
            // row 0.
            DataRow tr = t.NewRow();
            t.Rows.InsertAt(tr, t.Rows.Count);
            // Every non-string column gets a value here. String columns left unset stay DBNull and
            // are written as empty strings by DataSetIntoDBF.
            t.Rows[0][0] = "";
            t.Rows[0][1] = "";
            t.Rows[0][3] = DateTime.Now;
            t.Rows[0][14] = DateTime.Now;
            t.Rows[0][16] = DateTime.Now;
            t.Rows[0][13] = true;
            t.Rows[0][18] = false;
            t.Rows[0][19] = false;
            t.Rows[0][20] = false;
            t.Rows[0][21] = false;
            t.Rows[0][22] = false;
            t.Rows[0][23] = false;
            return t;
        }

        /// <summary>
        /// Builds a one-row template with 96 columns, mostly strings. Only the bool, DateTime and
        /// int columns are set, and by name, so reordering columns does not affect them.
        /// </summary>
        public static DataTable GetAd1()
        {
            DataTable t = new DataTable();
            t.Columns.Add(new DataColumn("POLICY_NO", typeof(string)));
            t.Columns.Add(new DataColumn("DED_AMT", typeof(int)));
            t.Columns.Add(new DataColumn("DED_STATUS", typeof(string)));
            t.Columns.Add(new DataColumn("ASGN_NO", typeof(string)));
            t.Columns.Add(new DataColumn("ASGN_DATE", typeof(DateTime)));
            t.Columns.Add(new DataColumn("ASGN_TYPE", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_NO", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_OFC_ID", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_OFC_NM", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_ADDR1", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_ADDR2", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_CITY", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_ST", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_ZIP", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_CTRY", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_PH1", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_PH1X", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_PH2", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_PH2X", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_FAX", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_FAXX", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_CT_LN", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_CT_FN", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_TITLE", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_CT_PH", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_CT_PHX", typeof(string)));
            t.Columns.Add(new DataColumn("CLM_EA", typeof(string)));
            t.Columns.Add(new DataColumn("PAYEE_NMS", typeof(string)));
            t.Columns.Add(new DataColumn("PAY_TYPE", typeof(string)));
            t.Columns.Add(new DataColumn("PAY_DATE", typeof(DateTime)));
            t.Columns.Add(new DataColumn("PAY_CHKNM", typeof(string)));
            t.Columns.Add(new DataColumn("PAY_AMT", typeof(int)));
            t.Columns.Add(new DataColumn("PAY_MEMO", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_CO_ID", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_CO_NM", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_ADDR1", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_ADDR2", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_CITY", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_ST", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_ZIP", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_CTRY", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_PH1", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_PH1X", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_PH2", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_PH2X", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_FAX", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_FAXX", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_CT_LN", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_CT_FN", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_CT_PH", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_CT_PHX", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_EA", typeof(string)));
            t.Columns.Add(new DataColumn("AGT_LIC_NO", typeof(string)));
            t.Columns.Add(new DataColumn("LOSS_DATE", typeof(DateTime)));
            t.Columns.Add(new DataColumn("LOSS_CAT", typeof(string)));
            t.Columns.Add(new DataColumn("LOSS_TYPE", typeof(string)));
            t.Columns.Add(new DataColumn("LOSS_DESC", typeof(string)));
            t.Columns.Add(new DataColumn("THEFT_IND", typeof(bool)));
            t.Columns.Add(new DataColumn("CAT_NO", typeof(string)));
            t.Columns.Add(new DataColumn("TLOS_IND", typeof(bool)));
            t.Columns.Add(new DataColumn("LOSS_MEMO", typeof(string)));
            t.Columns.Add(new DataColumn("CUST_PR", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_LN", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_FN", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_TITLE", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_CO_NM", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_ADDR1", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_ADDR2", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_CITY", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_ST", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_ZIP", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_CTRY", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_PH1", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_PH1X", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_PH2", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_PH2X", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_FAX", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_FAXX", typeof(string)));
            t.Columns.Add(new DataColumn("INSD_EA", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_LN", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_FN", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_TITLE", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_CO_NM", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_ADDR1", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_ADDR2", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_CITY", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_ST", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_ZIP", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_CTRY", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_PH1", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_PH1X", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_PH2", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_PH2X", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_FAX", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_FAXX", typeof(string)));
            t.Columns.Add(new DataColumn("OWNR_EA", typeof(string)));

            DataRow tr = t.NewRow();
            t.Rows.InsertAt(tr, t.Rows.Count);
            t.Rows[0][ "THEFT_IND"] = false;
            t.Rows[0]["TLOS_IND"] = false;
            t.Rows[0]["ASGN_DATE"] = DateTime.Now;
            t.Rows[0]["PAY_DATE"] = DateTime.Now;
            t.Rows[0]["LOSS_DATE"] =  DateTime.Now;
            t.Rows[0]["DED_AMT"] = 0;
            t.Rows[0]["PAY_AMT"] = 0;
            return t;
        }

        /// <summary>
        /// Builds a one-row template with 28 columns. Apart from IMPACT_1, only the two int columns
        /// V_TONE and V_STAGE are set, both to 0.
        /// </summary>
        public static DataTable GetVEH()
        {
            DataTable t = new DataTable();
            t.Columns.Add(new DataColumn("IMPACT_1", typeof(string)));
            t.Columns.Add(new DataColumn("IMPACT_2", typeof(string)));
            t.Columns.Add(new DataColumn("DMG_MEMO", typeof(string)));
            t.Columns.Add(new DataColumn("DB_V_CODE", typeof(string)));
            t.Columns.Add(new DataColumn("PLATE_NO", typeof(string)));
            t.Columns.Add(new DataColumn("PLATE_ST", typeof(string)));
            t.Columns.Add(new DataColumn("V_VIN", typeof(string)));
            t.Columns.Add(new DataColumn("V_COND", typeof(string)));
            t.Columns.Add(new DataColumn("V_PROD_DT", typeof(string)));
            t.Columns.Add(new DataColumn("V_MODEL_YR", typeof(string)));
            t.Columns.Add(new DataColumn("V_MAKECODE", typeof(string)));
            t.Columns.Add(new DataColumn("V_MAKEDESC", typeof(string)));
            t.Columns.Add(new DataColumn("V_MODEL", typeof(string)));
            t.Columns.Add(new DataColumn("V_TYPE", typeof(string)));
            t.Columns.Add(new DataColumn("V_BSTYLE", typeof(string)));
            t.Columns.Add(new DataColumn("V_TRIMCODE", typeof(string)));
            t.Columns.Add(new DataColumn("TRIM_COLOR", typeof(string)));
            t.Columns.Add(new DataColumn("V_MLDGCODE", typeof(string)));
            t.Columns.Add(new DataColumn("V_ENGINE", typeof(string)));
            t.Columns.Add(new DataColumn("V_MILEAGE", typeof(string)));
            t.Columns.Add(new DataColumn("V_OPTIONS", typeof(string)));
            t.Columns.Add(new DataColumn("V_COLOR", typeof(string)));
            t.Columns.Add(new DataColumn("V_TONE", typeof(int)));
            t.Columns.Add(new DataColumn("V_STAGE", typeof(int)));
            t.Columns.Add(new DataColumn("PAINT_CD1", typeof(string)));
            t.Columns.Add(new DataColumn("PAINT_CD2", typeof(string)));
            t.Columns.Add(new DataColumn("PAINT_CD3", typeof(string)));
            t.Columns.Add(new DataColumn("V_MEMO", typeof(string)));

            DataRow tr = t.NewRow();
            t.Rows.InsertAt(tr, t.Rows.Count);
            t.Rows[0]["IMPACT_1"] = "";
            t.Rows[0]["V_TONE"] = 0;
            t.Rows[0]["V_STAGE"] = 0;
            return t;
        }

    }
}
