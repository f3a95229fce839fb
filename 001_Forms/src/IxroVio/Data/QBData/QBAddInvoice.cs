/*
 * Subclass of InvoiceData whose QBnew factory returns its own type. CalcSumm adds up the Amount
 * text of every row as doubles, parsing each through RowSumm.
 */
using IxroVio.QBooksConnect;
using System;

namespace IxroVio.Data.QBData
{
    public class QBADdInvoice : InvoiceData
    {
        public override InvoiceData QBnew() => new QBADdInvoice();
        public double CalcSumm()
        {
            double summ = 0;
            foreach (var r in Rows)
            {
                summ += RowSumm(r.Amount);
            }
            return summ;
        }
        public double RowSumm(string Amount)
        {
            double val = 0;
            // The first parse uses the current culture. If that fails, commas are turned into dots
            // and parsing is tried again. If the retry also fails, the row counts as 0.
            if (!double.TryParse(Amount, out val))
            {
                double.TryParse(Amount.Replace(",", "."), out val);
                return val;
            }

            return val;
        }
    }
}
