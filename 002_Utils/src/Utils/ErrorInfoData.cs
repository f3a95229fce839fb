/*
 * Collects exceptions with their timestamps; each Add wraps one time-exception pair in its own
 * dictionary, so equal timestamps never collide.
 */
using System;
using System.Collections.Generic;

namespace QBProxyApp.QuickBooks
{
    public class ErrorInfoData
    {
        public List<Dictionary<DateTime, Exception>> ErrorList = new List<Dictionary<DateTime, Exception>>();

        public void Add(DateTime dt, Exception ex)
        {
            Dictionary<DateTime, Exception> info = new Dictionary<DateTime, Exception>();
            info.Add(dt, ex);
            ErrorList.Add(info);
        }
    }
}
