/*
 * Holds one payment event's fields as plain properties with no parsing logic. Nothing in the class
 * links the raw Data string to the _Data dictionary, so callers fill each of them separately.
 */
using IxroVio.Data.Abstract;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace IxroVio.Data
{
    public class PayPalData
    {
        public string Id { get; set; }
        public string Order_id { get; set; }
        public DateTime Date { get; set; }
        public double Order_amnt { get; set; }
        public double Net_amnt { get; set; }
        public string Ref { get; set; }
        public int Env_id { get; set; }
        public string Data { get; set; }
        public string EventType { get; set; }
        public Dictionary<string, string> _Data { get; set; }
        public PayPalData() { }
    }
}
