/*
 * Two-way dialog outcome, with Cancel at 0 and OK at 1.
 */
namespace IxroVio.Data
{
    public enum DialogResult
    {
        Cancel = 0,
        OK = 1
    }
}
