/*
 * Holds a tax code with its id, name and list of rates, each rate having a numeric value, id and
 * name; ToString shows the name, or No Name Item when it is empty.
 */
using System;
using System.Collections.Generic;

namespace IxroVio.QBooksConnect
{
    public class TaxItemsQBOnline
    {
        public string TxnTaxId { get; set; } = "";
        public string Name { get; set; } = "";
        public List<TaxRateItemQBOnline> Rates = new List<TaxRateItemQBOnline>();

        public override string ToString()
        {
            if (String.IsNullOrEmpty(Name))
                return "No Name Item";
            return Name;
        }
    }
    public class TaxRateItemQBOnline
    {
        public double Rate { get; set; }
        public string TxnTaxRateId { get; set; } = ""; //ID
        public string Name { get; set; } = "";
    }
}
