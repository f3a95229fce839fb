/*
 * Talks to a separate proxy program through files in DefaultData's cFolder: a request file, a
 * response file and a heartbeat file, all named in WFSettings. A file under 5 bytes counts as free
 * or empty, and ClearFiles or a consumed response resets it to the single character 1.
 * ProcessMessage runs the sequence. It makes sure the proxy is alive, waits for the request file
 * to be free and writes the request, then polls the response file once a second and resets it
 * after reading.
 */
using System;
using System.Threading.Tasks;

namespace IxroVio.QBooksConnect
{
    public class MemoryReader
    {
        /// <summary>
        /// Returns the file's size in bytes, or 0 when it is missing or can't be read.
        /// </summary>
        public static int CheckLength(string MemoryFile)
        {
            var res = 0;
            try
            {
                var path = System.IO.Path.Combine(Data.DefaultData.Instance.cFolder, MemoryFile);
                if (System.IO.File.Exists(path))
                {
                    System.IO.FileInfo inf = new System.IO.FileInfo(path);
                    return Convert.ToInt32(inf.Length);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(MemoryFile + " " + ex.Message);
            }
            return res;
        }
        /// <summary>
        /// Overwrites the whole file; failures are ignored.
        /// </summary>
        public static void Write(string msg, string MemoryFile)
        {
            try
            {
                var len = msg.ToCharArray().Length;
                System.IO.File.WriteAllText(System.IO.Path.Combine(Data.DefaultData.Instance.cFolder, MemoryFile), msg);
            }
            catch (Exception ex)
            { 
            }
        }
        public static string Read(string MemoryFile)
        {
            try
            {
                return System.IO.File.ReadAllText(System.IO.Path.Combine(Data.DefaultData.Instance.cFolder, MemoryFile));
            }
            catch (Exception ex)
            {
                return "";
            }
        }
    }

    public class QBProxyWatcher
    {
        public string ProcessName = "QBProxyApp.exe";
        public void StartProxy()
        {
            try
            {
                System.IO.FileInfo inf = new System.IO.FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                // Starts the proxy executable from this assembly's directory, passing the shared
                // folder in quotes; launch failures are ignored.
                System.Diagnostics.Process.Start(System.IO.Path.Combine(inf.DirectoryName, ProcessName), "\"" + Data.DefaultData.Instance.cFolder + "\"");
            }
            catch (Exception ex)
            {
            }
        }
        public void CheckQBProxyStarted()
        {
            // The heartbeat file holds a timestamp; the proxy is started again when the file is
            // empty, when its value fails to parse (leaving MinValue), or when the time is more
            // than a minute old.
            if (MemoryReader.CheckLength(Data.WFSettings.Instance.QBOnlineFile) == 0)
            {
                StartProxy();
            }
            else
            {
                DateTime lastTime;
                DateTime.TryParse(MemoryReader.Read(Data.WFSettings.Instance.QBOnlineFile), out lastTime);
                var minutes = (DateTime.Now - lastTime).TotalMinutes;
                if (minutes > 1)
                {
                    StartProxy();
                }
            }
        }
        /// <summary>
        /// Polls up to timeout times, sleeping about a second between tries, so the default waits
        /// roughly 50 seconds; returns null on timeout.
        /// </summary>
        public async System.Threading.Tasks.Task<QBMessage> ResponseAsync(int timeout = 50)
        {
            int tr = 0;
            while (tr < timeout)
            {
                if (MemoryReader.CheckLength(Data.WFSettings.Instance.QBResFile) > 5)
                {
                    var text = MemoryReader.Read(Data.WFSettings.Instance.QBResFile);
                    if (text.Length > 0)
                    {
                        var msg = new QBMessage(text);
                        Console.WriteLine("QBPRox read msg " + msg.guid);
                        // Writing 1 marks the response as consumed, so the next poll won't read it
                        // again.
                        MemoryReader.Write("1", Data.WFSettings.Instance.QBResFile);
                        return msg;
                    }
                }
                tr++;
                await Task.Run( () => System.Threading.Thread.Sleep(1000));
            }
            return null;
        }
        public async System.Threading.Tasks.Task<bool> WriteAsync(QBMessage msg, int timeout = 50)
        {
            int trw = 0;
            while (trw < timeout)
            {
                // Writes only while the request file is under 5 bytes, as after ClearFiles.
                if (MemoryReader.CheckLength(Data.WFSettings.Instance.QBReqFile) < 5)
                {
                    MemoryReader.Write(msg.ToHashString(), Data.WFSettings.Instance.QBReqFile);
                    Console.WriteLine("QBPRox write msg " + msg.guid);
                    return true;
                }
                trw++;
                // The sleep runs on a pool thread, so the awaiting caller isn't blocked.
                await Task.Run(()=> System.Threading.Thread.Sleep(1000));
            }
            return false;
        }
        public async Task<QBMessage> ProcessMessage(QBMessage msg)
        {
            CheckQBProxyStarted();
            // response is the same object as msg, so the caller's message gets its XML
            // overwritten: first cleared, then set from the reply if one arrives.
            var response = msg;
            var res = await WriteAsync(msg);
            response.XML = "";
            if (!res)
                return response;
            var xres = await ResponseAsync();
            if (xres != null)
            {
                response.XML = xres.XML;
            }
            return response;
        }

        public static void ClearFiles()
        {
            MemoryReader.Write("1", Data.WFSettings.Instance.QBResFile);
            MemoryReader.Write("1", Data.WFSettings.Instance.QBReqFile);
        }
    }
}
