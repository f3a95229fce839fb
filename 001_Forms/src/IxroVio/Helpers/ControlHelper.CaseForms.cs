using System.Windows.Controls;

namespace IxroVio.Helpers
{
    public static partial class ControlHelper
    {
        /// <summary>
        /// Marks a row of a list selected or not, in turn: Tag "1" and dimmed when selected, Tag "0" and full when not
        /// (CompareWindow's estimate lines)
        /// </summary>
        public static void GridSelectOpacity(Grid grid)
        {
            bool selected = grid.Tag?.ToString() == "1";
            grid.Tag = selected ? "0" : "1";
            grid.Opacity = selected ? 1 : 0.5;
        }
    }
}
