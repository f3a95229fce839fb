/*
 * Change kinds, numbered implicitly: Status 0, Assigenment 1, Order 2.
 */
namespace IxroVio.Data.EventData
{
    public enum ChangeType
    {
        Status, Assigenment, Order
    }
}
