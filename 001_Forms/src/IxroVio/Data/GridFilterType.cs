/*
 * Comparison operators a grid filter can apply, valued 0 to 8.
 */
namespace IxroVio.Data
{
    public enum GridFilterType
    {
        LESS = 0,
        LESS_THAN = 1,
        MORE = 2,
        MORE_THEN = 3,
        EQUALLY = 4,
        CONTAIN = 5,
        NOT_CONTAIN = 6,
        EQUALLY_WREGISTER = 7, 
        NOT_EQUALLY = 8
    }
}
