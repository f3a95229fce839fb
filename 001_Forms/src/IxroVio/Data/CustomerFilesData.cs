/*
 * Pairs a customer file path with a number; both fields are public and start unset.
 */
namespace IxroVio.Data
{
    public class CustomerFilesData
    {
        public string path;
        public int no;
        public CustomerFilesData(){}
    }
}
