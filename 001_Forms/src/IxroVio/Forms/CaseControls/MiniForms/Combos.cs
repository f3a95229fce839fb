/*
 * Combo box kinds: part, labor or operation.
 */
namespace IxroVio.Forms.CaseControls.MiniForms
{
    public enum Combos
    {
        Part = 0,
        Labor = 1,
        Operation =2
    }
}
