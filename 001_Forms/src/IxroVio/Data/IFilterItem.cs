/*
 * Declares a set of IGVFilter items joined by OR or AND and checked against a key-value
 * dictionary. FilterState gives OR the value 0 and AND the value 1.
 */
using System.Collections.Generic;

namespace IxroVio.Data
{
    public interface IFilterItem
    {
        void AddFilter(IGVFilter filter, FilterState state);

        bool CheckFilters(Dictionary<string,object> keys);
        List<IGVFilter> GetList();
    
    }

    public enum FilterState{
        OR,
        AND
    }
}
