using System.Drawing;

namespace IxroVio.Properties
{
    /// <summary>
    /// The pictures screens' images (no art in the first commit: blank placeholders)
    /// </summary>
    public static partial class Resources
    {
        public static Bitmap no_image => Blank(140);
    }
}
