using IxroVio.Connection;
using IxroVio.Helpers;
using System;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// Reads of the files and pictures screens
    /// </summary>
    public partial class DataReader
    {
        /// <summary>
        /// The content of a file manager's file, read from the server (empty when it cannot be read)
        /// </summary>
        public static async Task<byte[]> ReadRFileFM(FolderItem item)
        {
            try
            {
                MultiPostSend p = new MultiPostSend();
                return await p.GetFile(DefaultData._instance.URI + item.Url, true, 180);
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
                return new byte[0];
            }
        }
    }
}
