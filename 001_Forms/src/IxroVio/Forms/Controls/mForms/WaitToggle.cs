namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// The search pad's switch that shows only the cases that wait
    /// </summary>
    public class WaitToggle : WFToggle
    {
        public WaitToggle()
        {
            Title = "Wait";
        }
    }
}
