/*
 * Adds string helpers: one hands a hex colour string to the data layer's brush conversion, the
 * other cuts text longer than a limit.
 */
using IxroVio.Data;
using System.Windows.Media;

namespace IxroVio.Forms
{
    public static class Extensions
    {
        public static SolidColorBrush ToBrush(this string HexColorString)
        {
            return HexColorString.ToBrushColor();
        }
        public static string ToShort(this string str,int x=25)
        {
            if (str.Length > x) return str.Substring(0, x - 1);
            return str;
        }
    }
}
