using System.Windows.Media;
using IxroVio.Data;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// The brush of a hex color, for code that names Controls.Extensions.ToBrush("#FFF") (and imports this class)
    /// </summary>
    public static class Extensions
    {
        public static SolidColorBrush ToBrush(string HexColorString)
        {
            return HexColorString.ToBrushColor();
        }
    }
}
