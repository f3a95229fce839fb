/*
 * Warehouse item measure units, with Unknown at 0.
 */
namespace IxroVio.Data
{
    public enum WHItemMeasureType
    {
        Unknown = 0
        , Item = 1
        , Pound = 2
        , Gallon = 3
    }
}
