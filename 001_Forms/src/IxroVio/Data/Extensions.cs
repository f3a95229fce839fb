/*
 * String helpers. One turns a color string such as "#FF0000" into a brush through WPF's
 * BrushConverter. The other strips double and single quotes, asterisks, backticks and backslashes,
 * so O'Ne*il becomes ONeil.
 */
using System;
using System.Windows.Media;

namespace IxroVio.Data
{
    public static class Extensions
    {
        public static SolidColorBrush ToBrushColor(this string HexColorString)
        {
            return (SolidColorBrush)new BrushConverter().ConvertFrom(HexColorString);
        }
        public static string ToDBString(this string str)
        {
            str = str.Replace("\"", "");
            str = str.Replace("'", "");
            str = str.Replace("*", "");;
            str = str.Replace("`", "");
            str = str.Replace("\\", "");
            return str;
        }
    }
}
