/*
 * Parameter value kinds, from DOUBLE at 0 to DATE at 5.
 */
namespace IxroVio.Data
{
    public enum ParamType
    {
        DOUBLE = 0,
        INT = 1,
        DECIMAL = 2,
        STRING = 3,
        BOOL = 4,
        DATE = 5
        
    }
}
