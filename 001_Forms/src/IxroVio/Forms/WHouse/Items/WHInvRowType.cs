/*
 * Warehouse invoice row kinds, with NONE at 2.
 */
namespace IxroVio.Forms.WHouse.Items
{
    public enum WHInvRowType
    {
        VENDOR = 0 , INVOICE =1 ,  NONE =2
    }
}
