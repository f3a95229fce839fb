namespace IxroVio.Data.GMapData
{
    /// <summary>
    /// An address with its coordinates, as the geocoding answers it
    /// </summary>
    public class GMapAddrObj
    {
        public string formatted_address { get; set; } = "";
        public double lat { get; set; }
        public double lon { get; set; }
        public bool Parsed { get; set; }
    }
}
