/*
 * Detail filter choices: parts, labors, or all.
 */
namespace IxroVio.Forms.WHouse.Items
{
    public enum DetailFilter
    {
        PARTS =0 , LABORS = 1 , ALL = 2
    }
}
