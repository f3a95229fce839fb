/*
 * Compresses and decompresses byte arrays in GZip format, entirely in memory.
 */
using System.IO;
using System.IO.Compression;

namespace IxroVio.Helpers
{
    public class ZipHelper
    {
        public static byte[] Compress(byte[] data)
        {
            using (var compressedStream = new MemoryStream())
            using (var zipStream = new GZipStream(compressedStream, CompressionMode.Compress))
            {
                zipStream.Write(data, 0, data.Length);
                // Closing the GZip stream writes its final block and footer; reading the array
                // before this would give incomplete output. MemoryStream.ToArray still works after
                // the stream is closed.
                zipStream.Close();
                return compressedStream.ToArray();
            }
        }
        
        public static byte[] Decompress(byte[] data)
        {
            using (var compressedStream = new MemoryStream(data))
            using (var zipStream = new GZipStream(compressedStream, CompressionMode.Decompress))
            using (var resultStream = new MemoryStream())
            {
                // Reads until the end of the GZip data. Input that is not valid GZip throws
                // InvalidDataException.
                zipStream.CopyTo(resultStream);
                return resultStream.ToArray();
            }
        }

    }
}
