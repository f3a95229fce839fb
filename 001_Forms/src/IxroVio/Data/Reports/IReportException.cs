/*
 * Declares a report exception that matches a description and reference, and computes a cost.
 */
using System;

namespace IxroVio.Data.Reports
{
    public interface IReportException
    {
        int Id();
        bool Check(string desc, int db_ref);
        ReportExceptionType Type();
        double Cost(double list);
    }
}
