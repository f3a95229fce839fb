namespace IxroVio
{
    /// <summary>
    /// The font that the program's Excel reports are written in (Application.StandardFont)
    /// </summary>
    public static class FontForExcel
    {
        public static string font = "Calibri";
    }
}
