/*
 * Adds a string extension that joins the non-empty pieces between separator characters with
 * newVal.
 */
using System;

namespace IxroVio.Data.DataInfo
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Empty pieces are dropped, so "a,,b" with ',' and "-" gives "a-b", and leading or
        /// trailing separators vanish.
        /// </summary>
        public static string ReplaceArray(this string s, char[] separators, string newVal)
        {
            var temp = s.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            return String.Join(newVal, temp);
        }
    }
}
