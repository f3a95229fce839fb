namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// How many rows of the estimates list (EstimatesListWindow) have a compare color, and the index of the last
    /// (CompareWindow recolors that one)
    /// </summary>
    public class RowColor
    {
        public int cnt;
        public int elr_inx;
    }
}
