// Stand-in handlers for the payroll screen's area (the payroll, and the PayPal payments in QuickBooks).
// Each is written from the DataReader method that posts its action (named beside it).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace IxroVioServer
{
    public partial class Server
    {
        partial void RegisterPayrollScreen()
        {
            // GetNotQBEstPayments (QBPayPalPayments): ["result"] the case payments (as SavePaymentItem stored them)
            // whose data ("k=v;...") holds not_qb=true: received and not yet put into QuickBooks
            Map("get_not_qb_payments", r => Ok(new JArray(db.Where("payments", p =>
                Json.Str(p["data"]).Split(';').Any(kv => kv.Trim().Equals("not_qb=true", StringComparison.OrdinalIgnoreCase))))));
        }
    }
}
