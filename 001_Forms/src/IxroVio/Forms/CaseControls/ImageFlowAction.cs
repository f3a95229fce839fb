/*
 * Actions available in the image flow, numbered 0 to 4.
 */
namespace IxroVio.Forms.CaseControls
{
    public enum ImageFlowAction
    {
        Back = 0,
        Folder = 1,
        Share = 2,
        AddNote = 3,
        MoveTo = 4
    }
}
