/*
 * Bundles a detail item with its envelope id and grid type.
 */
namespace IxroVio.Data
{
    public class DetGridData
    {
        public DetailItem detail { get; set; }
        public long env_id { get; set; }
        public DetGridType type { get; set; }
    }
}
