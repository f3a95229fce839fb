/*
 * Describes one column by status id, title and display index.
 */
namespace IxroVio.Data
{
    public class Columns
    {
        public int status_id { get; set; }
        public string title { get; set; }
        public int index { get; set; }

        public Columns()
        {

        }
    }
}
