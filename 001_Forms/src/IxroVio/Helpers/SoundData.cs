/*
 * Plain data holder pairing an int type with a long env_id.
 */
namespace IxroVio.Helpers
{
    public class SoundData
    {
        public int type { get; set; }
        public long env_id { get; set; }
    }
}
