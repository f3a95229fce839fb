namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// The picture viewer's (ImageFlow) switch that shows the picture's colors inverted
    /// </summary>
    public class InversionToggle : WFToggle
    {
        public InversionToggle()
        {
            Title = "Invert";
        }
    }
}
