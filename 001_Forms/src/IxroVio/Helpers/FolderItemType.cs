/*
 * Folder item kinds, with Folder at 0 and File at 1.
 */
namespace IxroVio.Helpers
{
    public enum FolderItemType {

       File = 1, Folder = 0
    }
}
