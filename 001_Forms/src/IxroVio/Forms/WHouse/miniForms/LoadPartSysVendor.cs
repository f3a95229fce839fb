/*
 * Part-system vendor choices, with NONE at 0.
 */
namespace IxroVio.Forms.WHouse.miniForms
{
    public enum LoadPartSysVendor
    {
        NONE = 0,
        KEYSTONE = 1,
        AUTONATION = 2

    }
}
