/*
 * Wraps a cached invoice with a name and date; each new instance gets a file name built from the
 * current UTC file time plus .invwf.
 */
using System;

using Newtonsoft.Json;

namespace IxroVio.Data
{
    public class WHCacheInvoice
    {
        public string name { get; set; } = "";
        public WHInvoice invoice { get; set; }
        public string filename { get; set; }
        public DateTime date { get; set; }

        public WHCacheInvoice()
        {
            this.filename = DateTime.Now.ToFileTimeUtc().ToString() + ".invwf";
        }
    }
}
