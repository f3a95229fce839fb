/*
 * Groups grid filters into an OR set and an AND set and tests one row's field values against them;
 * ColorFilter also carries a color string for the rows that pass, and ChooseFilter applies the
 * same rules without one. Callers add filters with AddFilter, then pass a dictionary of field key
 * to value to CheckFilters. CheckFilters looks up each filter's value by its GetFieldKey and hands
 * it to that filter's CheckFilter. GetList returns both sets as one list, OR filters first.
 */
using System.Collections.Generic;
using System.Windows;

namespace IxroVio.Data
{
    public class ColorFilter : IFilterItem
    {
        /// <summary>
        /// The color is kept as given, unparsed; without an argument the default hex string is
        /// used.
        /// </summary>
        public ColorFilter(string color = "#FFE8E5E5")
        {
            this.color = color;
        }

        public string color { get; set; }
        public List<IGVFilter> AndList = new List<IGVFilter>();
        public List<IGVFilter> OrList = new List<IGVFilter>();
        /// <summary>
        /// A filter goes into OrList or AndList by its state; any other FilterState value adds it
        /// to neither list.
        /// </summary>
        public void AddFilter(IGVFilter filter, FilterState state)
        {
            switch (state)
            {
                case FilterState.OR:
                    OrList.Add(filter);
                    break;

                case FilterState.AND:
                    AndList.Add(filter);
                    break;
            }
        }

        /// <summary>
        /// True only when both sets pass. The OR set passes if it is empty or if any of its filters
        /// passes; the AND set passes only if every filter passes. Example: an empty OR set with
        /// one failing AND filter gives false. An OR set whose keys are all missing from keys gives
        /// false whatever the AND set says.
        /// </summary>
        public bool CheckFilters(Dictionary<string, object> keys)
        {
            var res = OrList.Count == 0 ? true : false;
            var res2 = true;
            foreach (var f in OrList)
            {
                if (keys.ContainsKey(f.GetFieldKey()))
                    if (f.CheckFilter(keys[f.GetFieldKey()]))
                    {
                        res = true;
                        break;
                    }
            }
            // A key missing from keys counts as a failed AND filter, while in the OR loop a
            // missing key just skips that filter.
            foreach (var f in AndList)
                if (!keys.ContainsKey(f.GetFieldKey()))
                {
                    res2 = false;
                    break;
                }
                else if (!f.CheckFilter(keys[f.GetFieldKey()]))
                {
                    res2 = false;
                    break;
                }
            // With the next line this returns res && res2.
            if (res && !res2) return res2;
            return res;
        }

        public List<IGVFilter> GetList()
        {
            var l = new List<IGVFilter>();
            try
            {
                l.AddRange(OrList);
                l.AddRange(AndList);
            }
            catch
            {
            }
            return l;
        }
    }

    public class ChooseFilter : IFilterItem
    {
        public List<IGVFilter> AndList = new List<IGVFilter>();
        public List<IGVFilter> OrList = new List<IGVFilter>();

        public void AddFilter(IGVFilter filter, FilterState state)
        {
            switch (state)
            {
                case FilterState.OR:
                    OrList.Add(filter);
                    break;

                case FilterState.AND:
                    AndList.Add(filter);
                    break;
            }
        }

        public List<IGVFilter> GetList()
        {
            var l = new List<IGVFilter>();
            try
            {
                l.AddRange(OrList);
                l.AddRange(AndList);
            }
            catch
            {
            }
            return l;
        }

        /// <summary>
        /// Same rules as ColorFilter.CheckFilters: OR set empty or any passing, and every AND
        /// filter passing.
        /// </summary>
        public bool CheckFilters(Dictionary<string, object> keys)
        {
            var res = OrList.Count == 0 ? true : false;
            var res2 = true;
            foreach (var f in OrList)
            {
                if (keys.ContainsKey(f.GetFieldKey()))
                    if (f.CheckFilter(keys[f.GetFieldKey()]))
                    {
                        res = true;
                        break;
                    }
            }
            foreach (var f in AndList)
                if (!keys.ContainsKey(f.GetFieldKey()))
                {
                    res2 = false;
                    break;
                }
                else if (!f.CheckFilter(keys[f.GetFieldKey()]))
                {
                    res2 = false;
                    break;
                }
            if (res && !res2) return res2;
            return res;
        }
    }
}
