using System.Drawing;

namespace IxroVio.Properties
{
    /// <summary>
    /// The program's images that the code takes as Properties.Resources.X; the first commit holds no art
    /// for them, so each is a blank (transparent) placeholder bitmap of the size it is shown at.
    /// </summary>
    public static partial class Resources
    {
        private static Bitmap Blank(int size)
        {
            return new Bitmap(size, size);
        }

        public static Bitmap car => Blank(64);
        public static Bitmap cst_dmg => Blank(18);
        public static Bitmap cst_wa => Blank(18);
        public static Bitmap snap => Blank(18);
        public static Bitmap mail_orange => Blank(18);
        public static Bitmap Shape => Blank(14);
        public static Bitmap Triangle => Blank(20);
        public static Bitmap Triangle_3 => Blank(20);
    }
}
