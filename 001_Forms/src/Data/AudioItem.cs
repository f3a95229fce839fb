/*
 * Plain record linking an audio file name to its audio, envelope and addinfo ids.
 */
namespace IxroVio.Data
{
    public class AudioItem
    {
        public string filename { get; set; }
        public long audio_id { get; set; }
        public long envelope_id { get; set; }
        public long addinfo_id { get; set; }
    }
}
