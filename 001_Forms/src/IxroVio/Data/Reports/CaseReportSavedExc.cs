/*
 * Records a saved exception for one line by db_ref, description and net amount. The only
 * constructor always sets isExcExist to true.
 */
namespace IxroVio.Data.Reports
{
    public class CaseReportSavedExc
    {
        public CaseReportSavedExc(int db_ref, string desc, double net)
        {
            this.db_ref = db_ref;
            this.desc = desc;
            this.net = net;
            isExcExist = true;
        }

        public int db_ref {get;set;}
        public string desc { get; set; } = "";
        public double net { get; set; }
        public bool isExcExist { get; set; }
    }
}
