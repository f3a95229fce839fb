/*
 * Vehicle make, model and VIN default to empty, and Year defaults to 9999.
 */
namespace IxroVio.Data
{
    public class Vehicle
    {
        public string Make { get; set; } = "";

        public string Model { get; set; } = "";

        public string Vin { get; set; } = "";

        public int Year { get; set; } = 9999;
    }
}
