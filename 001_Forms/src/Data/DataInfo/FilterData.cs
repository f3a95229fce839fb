/*
 * Carries one filter choice: a FilterType plus its value, stored in whichever field fits the
 * constructor used. The object constructor keeps any value in val. The list constructor keeps an
 * integer list in InsList. The int constructor routes the number into ECD, SUBLET, Parts or
 * Insurance according to the type.
 */
using System.Collections.Generic;

namespace IxroVio.Data.DataInfo
{
    public class FilterData
    {
        public FilterType type { get; set; }
        public object val { get; set; }
        public int ECD { get; set; }
        public int SUBLET { get; set; }
        public int Parts { get; set; }
        public int Insurance { get; set; }
        public List<int> InsList = new List<int>();

        public FilterData()
        {                
        }

        /// <summary>
        /// Replaces the default empty list with the caller's list, so a null argument leaves
        /// InsList null.
        /// </summary>
        public FilterData(FilterType _type, List<int> list)
        {
            type = _type;
            InsList = list;
        }

        public FilterData(FilterType _type, object _val) {
            type = _type;
            val = _val;
        }

        /// <summary>
        /// For a type other than these four, the number is dropped and only type is set; for
        /// example FilterType.PART with 7 sets Parts to 7 and leaves the other three at 0.
        /// </summary>
        public FilterData(FilterType _type, int _val)
        {
            type = _type;
            switch(_type)
            {
                case FilterType.ECD:
                    ECD = _val;
                    break;
                case FilterType.SUBLET:
                    SUBLET = _val;
                    break;
                case FilterType.PART:
                    Parts = _val;
                    break;
                case FilterType.INSURANCE:
                    Insurance = _val;
                    break;
            }
        }
    }
}
