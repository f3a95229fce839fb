/*
 * Holds one parts-inventory line with a description, an OEM number, a quantity and three decimal
 * amounts. A new item starts with empty text, zero amounts and a quantity of one.
 */
using System;

namespace IxroVio.Connection.PartSystems
{
    public class PartSysInvItem
    {
        public string desc { get; set; }
        public string oem { get; set; }
        public Int32 qty { get; set; }
        public decimal price { get; set; }
        public decimal list { get; set; }
        public decimal net { get; set; }

        public PartSysInvItem()
        {
            this.price = Decimal.Zero;
            this.net = Decimal.Zero;
            this.list = Decimal.Zero;
            this.oem = "";
            this.desc = "";
            this.qty = 1;
        }
    }
}
