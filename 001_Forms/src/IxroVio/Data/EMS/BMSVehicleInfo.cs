namespace IxroVio.Data.EMS
{
    /// <summary>
    /// The vehicle of a BMS estimate (BMSdata.Vehicle): its VIN, year, make and model
    /// </summary>
    public class BMSVehicleInfo
    {
        public string VINNum { get; set; } = "";
        public string ModelYear { get; set; } = "";
        public string MakeDesc { get; set; } = "";
        public string ModelName { get; set; } = "";
    }
}
