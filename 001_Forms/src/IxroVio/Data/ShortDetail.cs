/*
 * Lightweight part reference for an envelope: database reference, description, and OEM and
 * alternate part numbers.
 */
namespace IxroVio.Data
{
    public class ShortDetail
    {
        public long envelope_id { get; set; }
        public long db_reference { get; set; }
        public string description { get; set; }
        public string oem_part_number { get; set; }
        public string alt_part_number { get; set; }

        public ShortDetail()
        {
        }
    }
}
