/*
 * Reads, writes and measures text files under the application path, turning IO failures into
 * default results instead of exceptions.
 */
using System;
using System.IO;

namespace QBProxyApp
{
    public class MemoryReader
    {
        public static int CheckLength(string MemoryFile)
        {
            int iLen = 0;

            try
            {
                string iPath = Path.Combine(QBProxySetting.Instance.AppPath, MemoryFile);
                if (File.Exists(iPath))
                {
                    FileInfo fileInfo = new FileInfo(iPath);
                    // Convert.ToInt32 throws for a file longer than Int32.MaxValue bytes, and the
                    // catch then makes the result 0.
                    return Convert.ToInt32(fileInfo.Length);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(MemoryFile + " " + ex.Message); 
            }
            // A missing file and any failure both give 0, so callers treat them as empty.
            return iLen;
        }

        public static bool Write(string msg, string MemoryFile)
        {
            try
            {
                int len = msg.ToCharArray().Length;
                string iPath = Path.Combine(QBProxySetting.Instance.AppPath, MemoryFile);
                // Replaces the whole file content; a failure is logged to the console and reported
                // as false.
                File.WriteAllText(iPath, msg);
            }
            catch (Exception ex)
            {
                Console.WriteLine(MemoryFile + " " + ex.Message);
                return false;
            }
            return true;
        }

        public static string Read(string MemoryFile)
        {
            try
            {
                string iPath = Path.Combine(QBProxySetting.Instance.AppPath, MemoryFile);
                string ret = File.ReadAllText(iPath);
                return ret;
            }
            catch (Exception ex)
            {
                // A missing or unreadable file reads as an empty string.
                return "";
            }
        }
    }
}
