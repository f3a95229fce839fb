/*
 * Three lookup types derived from PLOTypes, for parts, labor and operations, each pairing a
 * description with a code. ToString returns description, so any place that converts an item to
 * text shows it. GetCode turns a null code into an empty string, so callers get a usable value.
 */
namespace IxroVio.Data
{
    public class PartTypes : PLOTypes
    {
        public string description { get; set; }
        public string code { get; set; }
        public string GetCode()
        {
            if(code==null)
            return "";
            return code;
        }
        public override string ToString()
        {
            return description;
        }
    }
    public class LaborTypes : PLOTypes
    {
        public string description { get; set; }
        public string code { get; set; }
        public override string ToString()
        {
            return description;
        }
        public string GetCode()
        {
            if (code == null)
                return "";
            return code;
        }
    }
    public class OperationTypes : PLOTypes
    {
        public string description { get; set; }
        public string code { get; set; }
        public int ccc_code { get; set; }
        public override string ToString()
        {
            return description;
        }
        public string GetCode()
        {
            if (code == null)
                return "";
            return code;
        }
    }
}
