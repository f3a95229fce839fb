/*
 * Menu button kinds, numbered 0 to 3.
 */
namespace IxroVio.Data
{
    public enum MenuButtonTypes
    {
        Main = 0,
        Statistic = 1,
        Settings = 2,
        GetData = 3
    }
}
