using System.Collections.Generic;

namespace IxroVio.Helpers
{
    /// <summary>
    /// An entry of the file manager's tree (FileManager, FLDRItem, NavItem): a folder with its entries,
    /// or a file kept on the server, which DataReader.ReadRFileFM reads
    /// </summary>
    public class FolderItem
    {
        public string Name { get; set; } = "";
        /// <summary>the file's extension ("jpg" or ".jpg"); "" for a folder</summary>
        public string Ext { get; set; } = "";
        public FolderItemType type { get; set; }
        public List<FolderItem> List { get; set; } = new List<FolderItem>();
        /// <summary>the file's address on the server, below URI ("/dl/0/12/0/a.jpg")</summary>
        public string Url { get; set; } = "";
    }
}
