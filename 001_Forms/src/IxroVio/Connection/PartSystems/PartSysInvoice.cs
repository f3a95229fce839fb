using System;
using System.Collections.Generic;

namespace IxroVio.Connection.PartSystems
{
    /// <summary>
    /// An invoice of a parts system (Keystone) with its items
    /// </summary>
    public class PartSysInvoice
    {
        public string inv_no { get; set; } = "";
        public string order_no { get; set; } = "";
        public string ro_no { get; set; } = "";
        public DateTime date { get; set; }
        public PartSysInvoiceStatus Status { get; set; }
        public List<PartSysInvItem> Items = new List<PartSysInvItem>();
    }
}
