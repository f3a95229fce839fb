/*
 * Implements IReportException for one configured cost rule, read from JSON or built empty. Its
 * data string is parsed into a private key-value dictionary, which Cost and getData read. Check
 * matches a line description, and Cost turns a list amount into a cost according to the numeric
 * type. Type maps the same numbers to ReportExceptionType values, and unknown numbers become
 * CUSTOM_NET.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;

namespace IxroVio.Data.Reports
{
    public class ReportExceptionItem : IReportException
    {
        public int id { get; set; }

        public int company_id { get; set; }

        public int type { get; set; }

        public int db_ref { get; set; }

        public string description { get; set; }

        public string name { get; set; }

        public string data { get; set; }

        /// <summary>
        /// Parsed form of data, filled only by ParseData. After the parameterless constructor it
        /// stays empty until ParseData is called.
        /// </summary>
        private Dictionary<string, string> Data = new Dictionary<string, string>();

        public ReportExceptionItem()
        {
            this.id = 0;

            this.company_id = 0;

            this.type = 0;

            this.db_ref = 0;

            this.description = "";

            this.name = "";

            this.data = "";
        }

        public ReportExceptionItem(JToken j)
        {
            this.id = Helpers.JSONHelper.GetInt(j["id"]);

            this.company_id = Helpers.JSONHelper.GetInt(j["company_id"]);

            this.type = Helpers.JSONHelper.GetInt(j["type"]);

            this.description = Helpers.JSONHelper.GetString(j["description"]);

            this.db_ref = Helpers.JSONHelper.GetInt(j["db_ref"]);

            this.name = Helpers.JSONHelper.GetString(j["name"]);

            this.data = Helpers.JSONHelper.GetString(j["data"]);

            this.ParseData();
        }

        /// <summary>
        /// data is split on ';' and each piece on '='. Pieces without '=' are dropped, and text
        /// after a second '=' is lost. For example, "net=12.5;percent=20" gives net 12.5 and
        /// percent 20. A repeated key makes Dictionary.Add throw.
        /// </summary>
        public void ParseData()
        {
            this.Data.Clear();

            var lstDat = this.data.Split(';');

            foreach (var d in lstDat)
            {
                var par = d.Split('=');

                if(par.Length > 1)
                {
                    Data.Add(par[0] , par[1]);
                }
            }

        }

        /// <summary>
        /// Matches on description only, trimmed and case-insensitive, so " Towing " matches
        /// "TOWING".
        /// </summary>
        public bool Check(string desc, int db_ref)
        {
            
            if(desc.Trim().ToUpper() == this.description.Trim().ToUpper())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Type 0 returns the net value from data, or 0 if it is absent or unparseable. Types 1 and
        /// 4 return list unchanged. Types 2 and 5 remove the percent, so list 200 with percent=25
        /// gives 200 × 0.75 = 150. Any other type gives 0.
        /// </summary>
        public double Cost(double list)
        {
            double cost = 0;
            

            switch (this.type)
            {
                case 0:
                    {
                        if (Data.ContainsKey("net"))
                        {
                            double val = 0;
                            cost = double.TryParse(this.Data["net"], out val)? val: 0;
                        }
                        
                    }
                    break;
                case 1:
                case 4:
                    {
                        cost = list;
                    }
                    break;
                case 2:
                case 5:
                    {
                        double per = 0;
                        double val = 0;
                        // A missing or unparseable percent counts as 0, so cost equals list.
                        per = double.TryParse(getData("percent"), out val) ? val : 0;
                        cost = list * ((100 - per) / 100);
                    }
                    break;
            }

            return cost;
        }

        public ReportExceptionType Type()
        {


            // Numbers other than 0, 1, 2, 4 and 5 map to CUSTOM_NET.
            switch (this.type)
            {
                case 0:
                    {
                        return ReportExceptionType.CUSTOM_NET;
                    }

                case 1:
                    {
                        return ReportExceptionType.LIST_NET;
                    }

                case 2:
                    {
                        return ReportExceptionType.PROFIT_PERCENT;

                    }

                case 4:
                    {
                        return ReportExceptionType.LABOR_LIST;
                       
                    }
                case 5:
                    {
                        return ReportExceptionType.LABOR_PERCENT;

                    }
                default:
                    {
                        return ReportExceptionType.CUSTOM_NET;
                    }
            }


        }

        public int Id()
        {
            return id;
        }

        /// <summary>
        /// Returns the raw text for key v, or an empty string when it is absent. Keys compare
        /// case-sensitively.
        /// </summary>
        public string getData(string v)
        {
            if (this.Data.ContainsKey(v))
                return this.Data[v];

            return "";
        }
    }
}
