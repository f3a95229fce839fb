/*
 * Keeps a true/false flag per status id, filled either from a given CStatus list or from
 * DefaultData.Instance.StatList.List, with every flag starting false. Ids that are not in the map
 * read as false.
 */
using System;
using System.Collections.Generic;

namespace IxroVio.Data
{
    public class ColumnSetHide
    {
        private Dictionary<int, bool> Columns = new Dictionary<int, bool>();
        public ColumnSetHide()
        {

        }
        public ColumnSetHide(List<CStatus> list)
        {
            foreach (var it in list)
            {
                Columns.Add(it.id, false);
            }
        }
        public void SetCoumnState(int col, bool state)
        {
            try
            {
                // The indexer setter adds an id that is not yet present instead of failing.
                Columns[col] = state;
            }catch(Exception e)
            {

            }
        }
        public bool GetColumnState(int col)
        {
            try
            {
                if (Columns.ContainsKey(col))
                    return Columns[col];
                return false;
            }
            catch
            {
                return false;
            }
        }
        public void SetList()
        {
            // Clearing first drops ids that are no longer in the default list, and resets every
            // flag to false.
            Columns.Clear();
            foreach (var it in DefaultData.Instance.StatList.List)
            {
                Columns.Add(it.id,false);
            }
        }
    }
}
