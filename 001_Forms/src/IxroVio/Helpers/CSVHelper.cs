using System;
using System.Collections.Generic;

namespace IxroVio.Helpers
{
    /// <summary>
    /// The lines of a CSV text, each split at the given separator (an empty line is left out)
    /// </summary>
    public class CSVHelper : List<string[]>
    {
        public CSVHelper(string text, string separator)
        {
            foreach (string line in (text ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                if (line.Trim().Length == 0) continue;
                Add(line.Split(new[] { separator }, StringSplitOptions.None));
            }
        }
    }
}
