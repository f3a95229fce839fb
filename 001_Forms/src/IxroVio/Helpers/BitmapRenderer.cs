using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace IxroVio.Helpers
{
    /// <summary>
    /// Draws a ZXing bit matrix into a Bitmap (ZXing.Net has no Bitmap renderer on .NET Core)
    /// </summary>
    public class BitmapRenderer : IBarcodeRenderer<Bitmap>
    {
        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var bmp = new Bitmap(matrix.Width, matrix.Height);
            for (int y = 0; y < matrix.Height; y++)
            {
                for (int x = 0; x < matrix.Width; x++)
                {
                    bmp.SetPixel(x, y, matrix[x, y] ? Color.Black : Color.White);
                }
            }
            return bmp;
        }
    }
}
