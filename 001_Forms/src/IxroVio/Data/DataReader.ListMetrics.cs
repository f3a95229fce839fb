using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// Reads of the List and Metrics screens
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// The cases of the last days days (mob_readcases, read by ReadItemsWork into DefaultData.workItems);
        /// none when the server could not be read (the case report's "All to Excel")
        /// </summary>
        public static async Task<List<WFItem>> ReadItemsTask(int days)
        {
            if (!await ReadItemsWork(days))
                return new List<WFItem>();
            return DefaultData.Instance.workItems;
        }
    }
}
