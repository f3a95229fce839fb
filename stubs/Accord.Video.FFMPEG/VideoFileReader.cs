// Stand-in for Accord.Video.FFMPEG's VideoFileReader, which opens a video file or stream URL through
// FFmpeg and reads it frame by frame as Bitmaps. The stand-in has no FFmpeg and no network: it opens
// a local file (a path or a file:// URL) holding a Motion-JPEG elementary stream, that is whole JPEG
// images one after another (what `ffmpeg -f mjpeg` writes; a single .jpg is a one-frame stream), and
// each ReadVideoFrame returns the next image, or null at the end of the file. Any other URL (rtsp://,
// http://, ...) cannot be opened and Open throws an IOException.
using System;
using System.Drawing;
using System.IO;

namespace Accord.Video.FFMPEG
{
    public class VideoFileReader
    {
        private Stream stream;

        public bool IsOpen
        {
            get { return stream != null; }
        }

        public void Open(string fileName)
        {
            Close();
            string path = fileName;
            if (Uri.TryCreate(fileName, UriKind.Absolute, out Uri uri))
            {
                if (!uri.IsFile)
                {
                    throw new IOException("Cannot open the video source " + fileName + ": only local Motion-JPEG files can be read.");
                }
                path = uri.LocalPath;
            }
            stream = new FileStream(path, FileMode.Open, FileAccess.Read);
        }

        public Bitmap ReadVideoFrame()
        {
            if (stream == null)
            {
                throw new IOException("The video file is not open.");
            }
            byte[] jpeg = ReadJpeg(stream);
            return jpeg == null ? null : new Bitmap(new MemoryStream(jpeg));
        }

        public void Close()
        {
            stream?.Dispose();
            stream = null;
        }

        /// <summary>Reads the next whole JPEG image (SOI to EOI) from the stream, or null at its end.</summary>
        private static byte[] ReadJpeg(Stream s)
        {
            int prev = -1;
            int b;
            while ((b = s.ReadByte()) != -1 && !(prev == 0xFF && b == 0xD8))
            {
                prev = b;
            }
            if (b == -1)
            {
                return null;
            }
            MemoryStream jpeg = new MemoryStream();
            jpeg.WriteByte(0xFF);
            jpeg.WriteByte(0xD8);
            int marker = NextMarker(s, jpeg);
            while (marker != -1)
            {
                if (marker == 0xD9)
                {
                    return jpeg.ToArray();
                }
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    marker = NextMarker(s, jpeg);
                    continue;
                }
                int hi = s.ReadByte();
                int lo = s.ReadByte();
                if (lo == -1)
                {
                    return null;
                }
                int length = (hi << 8) | lo;
                if (length < 2)
                {
                    return null;
                }
                jpeg.WriteByte((byte)hi);
                jpeg.WriteByte((byte)lo);
                byte[] segment = new byte[length - 2];
                if (s.ReadAtLeast(segment, segment.Length, false) < segment.Length)
                {
                    return null;
                }
                jpeg.Write(segment, 0, segment.Length);
                marker = marker == 0xDA ? ScanEnd(s, jpeg) : NextMarker(s, jpeg);
            }
            return null;
        }

        /// <summary>Reads a marker (0xFF, fill bytes, marker code), copies it and returns its code; -1 if none.</summary>
        private static int NextMarker(Stream s, MemoryStream jpeg)
        {
            int b = s.ReadByte();
            if (b != 0xFF)
            {
                return -1;
            }
            while (b == 0xFF)
            {
                b = s.ReadByte();
            }
            if (b == -1)
            {
                return -1;
            }
            jpeg.WriteByte(0xFF);
            jpeg.WriteByte((byte)b);
            return b;
        }

        /// <summary>Copies entropy-coded scan data up to the marker that ends it and returns that marker's code.</summary>
        private static int ScanEnd(Stream s, MemoryStream jpeg)
        {
            int b;
            while ((b = s.ReadByte()) != -1)
            {
                if (b != 0xFF)
                {
                    jpeg.WriteByte((byte)b);
                    continue;
                }
                int n = s.ReadByte();
                while (n == 0xFF)
                {
                    n = s.ReadByte();
                }
                if (n == -1)
                {
                    return -1;
                }
                jpeg.WriteByte(0xFF);
                jpeg.WriteByte((byte)n);
                if (n != 0x00 && (n < 0xD0 || n > 0xD7))
                {
                    return n;
                }
            }
            return -1;
        }
    }
}
