/*
 * Keeps one shared table of display strings keyed by constant names, seeded with English defaults
 * in the constructor and optionally overridden from a JSON file in the data folder. INS creates
 * the shared instance on first use but does not load the file, so until LoadVars is called on it
 * the static getters return only the defaults. GetVar turns a missing key into an empty string,
 * and every static property is a fixed-key shortcut over it. LoadVars also writes the current
 * table to disk when no usable file exists, leaving an editable copy.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;

namespace IxroVio.Data
{
    public class StringVars
    {
        /// <summary>
        /// Starts as a bare file name; LoadVars replaces it with the name joined to the data
        /// folder, and being static the change is seen everywhere.
        /// </summary>
        public static string file_name = "StringVars.data";
        public static StringVars _ins;
        /// <summary>
        /// Serialized as is by Json.NET, so the saved file is an object whose Dictionary property
        /// holds the key and text pairs.
        /// </summary>
        public Dictionary<string, string> Dictionary = new Dictionary<string, string>();
        public StringVars()
        {
            SetDefaultVars();
        }
        /// <summary>
        /// Merges the file over the current table: a key in both takes the file's text, a key only
        /// in the file is added, and a key absent from the file keeps its value. Example: default
        /// SAVE is "SAVE" and the file has SAVE as "Store", so SAVE becomes "Store" while CANCEL
        /// stays "CANCEL".
        /// </summary>
        public void LoadVars()
        {
            try
            {
                string ProccessPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                file_name = Path.Combine(DefaultData.Instance.cFolder, file_name);
                if (File.Exists(file_name))
                {
                    StringVars c = JsonConvert.DeserializeObject<StringVars>(File.ReadAllText(file_name));

                    if (c != null)
                    {
                        foreach (KeyValuePair<string, string> kp in c.Dictionary)
                        {
                            if (Dictionary.ContainsKey(kp.Key))
                            {
                                Dictionary[kp.Key] = kp.Value;
                            }
                            else
                            {
                                Dictionary.Add(kp.Key, kp.Value);
                            }
                        }

                    }
                    else
                    {
                        // A file that deserializes to null, such as one holding the JSON null
                        // literal, is overwritten with the current table.
                        File.WriteAllText(file_name, JsonConvert.SerializeObject(this));
                    }
                }
                else
                {
                    // With no file yet, the in-memory table is written out so it can be edited and
                    // picked up on a later load.
                    File.WriteAllText(file_name, JsonConvert.SerializeObject(this));
                }

            }
            catch (Exception ex)
            {
                // Any read, parse or write failure is only reported in a message box; the table
                // keeps whatever values it had reached.
                Forms.Controls.WMessageBox.Show(ex.Message, false, false, false);
            }

        }
        /// <summary>
        /// Lazily creates the shared instance; the file is not read here, so LoadVars has to be
        /// called on INS separately.
        /// </summary>
        public static StringVars INS
        {
            get
            {
                if (_ins == null)
                {
                    _ins = new StringVars();

                }
                return _ins;
            }
        }

        /// <summary>
        /// Keys are added with Add, which throws on a duplicate, so a key repeated across these
        /// helpers would make the constructor, and with it INS and deserialization, throw.
        /// </summary>
        private void SetDefaultVars()
        {
            SetCaseCloseIssue();
            SetDefaultButtonsVars();
            Dictionary.Add("USER_INS_AMNT", "Employee ins:");
        }
        private void SetDefaultButtonsVars()
        {
            Dictionary.Add("SAVE", "SAVE");
            Dictionary.Add("CANCEL", "CANCEL");
            Dictionary.Add("SEND", "SEND");
            Dictionary.Add("SURE_PROCESS_EXCEPTIONS", "Are you sure want to process exceptions?");
            Dictionary.Add("SURE_DEL_PAYMENT", "Are you sure want to delete payment?");


            Dictionary.Add("SET_PAID", "Set Paid");
            Dictionary.Add("ADD_PAYMNET", "Add payment");


            Dictionary.Add("SET_DATE_TOEXPORT", "Set date time on result pics?");
            Dictionary.Add("SURE_SAVE_ZEROINV", "Total is zero - are you sure want to save invoice?");
        }


        private void SetCaseCloseIssue()
        {
            Dictionary.Add("PART_NOT_RECEIVED", "PART NOT RECEIVED");
            Dictionary.Add("PAYROLL_ISSUE", "PAYROLL ISSUE");
            Dictionary.Add("INVOICE_NOT_RETURNED", "INVOICE NOT RETURNED");
            Dictionary.Add("PART_NOT_IN_ESTIMATE", "PART NOT IN ESTIMATE");
            Dictionary.Add("PAYROLL_LABOR_NEGATIVE", "PAYROLL LABOR NEGATIVE");
            Dictionary.Add("PAYROLL_LABOR_NOTPAID", "PAYROLL LABOR NOT PAID");


            ///LIST_BUCKET_CASES
            Dictionary.Add("LIST_NOT_PAID_CASES", "Estimate not paid");
            Dictionary.Add("LIST_NOTRETINV_CASES", "Not Returned invoices");
            Dictionary.Add("LIST_NOT_PAID_DEDBETT_CASES", "Deductible/Betterment not pait");

            Dictionary.Add("PART_REC_IN_STORE", "STORE");

            Dictionary.Add("LIST_SAME_CASES", "Same cases");

            Dictionary.Add("SURE_ALLOW_SAMELES", "Are you sure want to allow sameless?");


            Dictionary.Add("SURE_FULL_PAID", "Do you want mark this case as fully paid?");

            Dictionary.Add("SURE_CREATE_CORE_INVOICE", "Do you want create invoice for core parts?");

            Dictionary.Add("SURE_APPOINTMENT", "Are you sure confirm to appointment bucket?");





        }
        /// <summary>
        /// Goes through INS, creating the shared instance if needed; an unknown key yields an empty
        /// string instead of an exception.
        /// </summary>
        public static string GetVar(string k)
        {
            if (INS.Dictionary.ContainsKey(k))
            {
                return INS.Dictionary[k];

            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// No default is seeded for this key, so it returns an empty string unless the loaded file
        /// supplies it.
        /// </summary>
        public static string UNKNOWN
        {
            get
            {
                return GetVar("UNKNOWN");
            }
        }
        /// <summary>
        /// Like every getter below, this passes its own name as the key, so a value from the file
        /// replaces the default without code changes.
        /// </summary>
        public static string PART_NOT_RECEIVED
        {
            get
            {
                return GetVar("PART_NOT_RECEIVED");
            }
        }
        public static string PAYROLL_ISSUE
        {
            get
            {
                return GetVar("PAYROLL_ISSUE");
            }
        }
        public static string INVOICE_NOT_RETURNED
        {
            get
            {
                return GetVar("INVOICE_NOT_RETURNED");
            }
        }
        public static string PART_NOT_IN_ESTIMATE
        {
            get
            {
                return GetVar("PART_NOT_IN_ESTIMATE");
            }
        }
        public static string PAYROLL_LABOR_NEGATIVE
        {
            get
            {
                return GetVar("PAYROLL_LABOR_NEGATIVE");
            }
        }

        public static string PAYROLL_LABOR_NOTPAID
        {
            get
            {
                return GetVar("PAYROLL_LABOR_NOTPAID");
            }
        }

        public static string SURE_APPOINTMENT
        {
            get
            {
                return GetVar("SURE_APPOINTMENT");
            }
        }
        public static string SURE_DEL_PAYMENT
        {
            get
            {
                return GetVar("SURE_DEL_PAYMENT");
            }
        }
        public static string USER_INS_AMNT
        {
            get
            {
                return GetVar("USER_INS_AMNT");
            }
        }


        public static string SAVE
        {
            get
            {
                return GetVar("SAVE");
            }
        }

        public static string CANCEL
        {
            get
            {
                return GetVar("CANCEL");
            }
        }

        public static string SEND
        {
            get
            {
                return GetVar("SEND");
            }
        }
        public static string SET_PAID
        {
            get
            {
                return GetVar("SET_PAID");
            }
        }
        public static string ADD_PAYMNET
        {
            get
            {
                return GetVar("ADD_PAYMNET");
            }
        }

        public static string SURE_PROCESS_EXCEPTIONS
        {
            get
            {
                return GetVar("SURE_PROCESS_EXCEPTIONS");
            }
        }
        public static string LIST_NOT_PAID_CASES
        {
            get
            {
                return GetVar("LIST_NOT_PAID_CASES");
            }
        }
        public static string LIST_SAME_CASES
        {
            get
            {
                return GetVar("LIST_SAME_CASES");
            }
        }
        public static string LIST_NOTRETINV_CASES
        {
            get
            {
                return GetVar("LIST_NOTRETINV_CASES");
            }
        }
        public static string LIST_NOT_PAID_DEDBETT_CASES
        {
            get
            {
                return GetVar("LIST_NOT_PAID_DEDBETT_CASES");
            }
        }

        public static string SURE_ALLOW_SAMELES
        {
            get
            {
                return GetVar("SURE_ALLOW_SAMELES");
            }
        }
        public static string PART_REC_IN_STORE
        {
            get
            {
                return GetVar("PART_REC_IN_STORE");
            }
        }
        public static string SURE_FULL_PAID
        {
            get
            {
                return GetVar("SURE_FULL_PAID");
            }
        }
        public static string SET_DATE_TOEXPORT
        {
            get
            {
                return GetVar("SET_DATE_TOEXPORT");
            }
        }

        public static string SURE_CREATE_CORE_INVOICE
        {
            get
            {
                return GetVar("SURE_CREATE_CORE_INVOICE");
            }
        }

        public static string SURE_SAVE_ZEROINV
        {
            get
            {
                return GetVar("SURE_SAVE_ZEROINV");
            }
        }
    }
}
