/*
 * Appends error reports and raw text to a per-day log file in the app's log folder, ignoring any
 * write failure.
 */
using System;
using System.IO;

namespace IxroVio.Data
{
    public class Logger
    {
        /// <summary>
        /// Message and stack trace are appended separately, so if the first write fails the second
        /// is still tried. The file name is the month abbreviation, day and year of the current
        /// date.
        /// </summary>
        public static void LightSave(Exception ex)
        {
            var path = Path.Combine(DefaultData.Instance.cFolderLog, DateTime.Now.ToString("MMM-dd-yyyy") + ".log");

            try
            {
                File.AppendAllText(path, DateTime.Now.ToString() + ":" + ex.Message + Environment.NewLine);
            }
            catch
            { }
            try
            {
                File.AppendAllText(path, ex.StackTrace + Environment.NewLine);
            }
            catch
            { }
        }

        public static void SaveText(string response)
        {
            var path = Path.Combine(DefaultData.Instance.cFolderLog, DateTime.Now.ToString("MMM-dd-yyyy") + ".log");

            try
            {
                File.AppendAllText(path, DateTime.Now.ToString() + $":{Environment.NewLine}{response}{Environment.NewLine}");
            }
            catch
            { }
        }
    }
}
