/*
 * Extension methods that format a Color's red, green and blue channels, dropping alpha, as #RRGGBB
 * hex or RGB(r, g, b) text.
 */
using System;

namespace IxroVio.Helpers
{
    public static class ColorConverterExtensions
    {
        public static String ToHexString(this System.Drawing.Color c)
        {
            return String.Format("#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
        }

        public static String ToRgbString(this System.Drawing.Color c)
        {
            return String.Format("RGB({0}, {1}, {2})", c.R, c.G, c.B);
        }
    }

}
