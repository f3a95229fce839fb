namespace IxroVio.Helpers
{
#pragma warning disable 1591

    using Excel = Microsoft.Office.Interop.Excel;

    public partial class PrintClass
    {
    }

#pragma warning restore 1591
}
