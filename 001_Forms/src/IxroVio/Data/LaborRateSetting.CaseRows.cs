namespace IxroVio.Data
{
    public partial class LaborRateSetting
    {
        /// <summary>
        /// The one instance the screens read the insurances' rates through
        /// </summary>
        public static readonly LaborRateSetting INS = new LaborRateSetting();
    }
}
