/*
 * Downloads a URL into a byte array and raises ProgressChanged while the body is read. GetFile
 * builds a new HttpClient that sends the session cookie and the token and company headers taken
 * from SessionInfo, then sends a GET or a POST. ProcessContentStream copies the body into memory
 * in 8192-byte reads. It reports progress after every tenth read and once more at the end. Any
 * exception in the request or the read is swallowed, and the empty array is returned, so a caller
 * cannot tell a failure from an empty body.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using IxroVio.Connection;
using IxroVio.Helpers;

namespace IxroVio.Data
{
    class DownloadWithProgressClient : IDisposable
    {
        public delegate void DownloadProgressHandler(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage);
        public event DownloadProgressHandler ProgressChanged;

        /// <summary>
        /// Size of each read from the response stream, and so the size of the chunks that the
        /// progress count is based on.
        /// </summary>
        int _bufferSize = 8192;

        /// <summary>
        /// time is in seconds because it becomes TimeSpan(0, 0, time). A value of zero or less
        /// keeps HttpClient's default timeout, and GETMethod defaults to a GET request.
        /// </summary>
        public async Task<byte[]> GetFile(string _url, bool GETMethod = true, int time = 0)
        {
            byte[] bt = new byte[0];

            try
            {

                // Cookie handling is turned off so that the session cookie is sent exactly as the
                // plain Cookie header added below.
                HttpClientHandler httpClientHandler = new HttpClientHandler
                {
                    UseCookies = false,
                };
           
                HttpClient client = new HttpClient(httpClientHandler);
                client.DefaultRequestHeaders.Add("Cookie", "est_session=" + SessionInfo.Instance.Session);
                // The company id is sent as Base64 of its decimal text. For example, id 42 becomes
                // "42" and then "NDI=".
                string code = Convert.ToBase64String(Encoding.UTF8.GetBytes(SessionInfo.Instance.company_id.ToString()));

                client.DefaultRequestHeaders.Add("XESTTOKEN", SessionInfo.Instance.XUSERToken);
                client.DefaultRequestHeaders.Add("XESTSERVERTOKEN", SessionInfo.Instance.GetServerToken(WFSettings.Instance.dfc));

                client.DefaultRequestHeaders.Add("X-Company-Id", code);

                client.BaseAddress = new Uri(_url);

                HttpMethod method = HttpMethod.Post;
                if (GETMethod) {
                    method = HttpMethod.Get;
                }

                var request = new HttpRequestMessage(method, _url);

                if (time > 0)
                {
                    client.Timeout = new TimeSpan(0, 0, time);
                }

                var response = await client.SendAsync(request);
                // ContentLength is null when the server sends no length, and the reported
                // percentage is then null too.
                var totalBytes = response.Content.Headers.ContentLength;
               
                using (var contentStream = await response.Content.ReadAsStreamAsync())
                    bt = await this.ProcessContentStream(totalBytes, contentStream);
            }
            catch (Exception)
            {
              
            }
            return bt;
        }

        private async Task<byte[]> ProcessContentStream(long? totalDownloadSize, Stream contentStream)
        {
            var totalBytesRead = 0L;
            var readCount = 0L;
            var buffer = new byte[_bufferSize];
            var isMoreToRead = true;
            byte[] bt;
            using (var fileStream = new MemoryStream())
            {
                do
                {
                    var bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length);
                    // A read of zero bytes ends the loop. The report made here makes sure
                    // listeners see the final total even when the number of reads is not a
                    // multiple of ten.
                    if (bytesRead == 0)
                    {
                        isMoreToRead = false;
                        this.ReportProgress(totalDownloadSize, totalBytesRead);
                        continue;
                    }

                    await fileStream.WriteAsync(buffer, 0, bytesRead);

                    totalBytesRead += bytesRead;
                    readCount++;

                    // For example, a body that takes 25 reads is reported after reads 10 and 20,
                    // then once more at the end.
                    if (readCount % 10 == 0)
                        ReportProgress(totalDownloadSize, totalBytesRead);
                }
                while (isMoreToRead);
                bt = fileStream.ToArray();
            }
            return bt;
        }

        private void ReportProgress(long? totalDownloadSize, long totalBytesRead)
        {
            double? progressPercentage = null;
            if (totalDownloadSize.HasValue)
                progressPercentage = Math.Round((double)totalBytesRead / totalDownloadSize.Value * 100, 2);

            // The null check means a download with no subscribers still works. Handlers run on
            // whatever thread resumes after the await.
            ProgressChanged?.Invoke(totalDownloadSize, totalBytesRead, progressPercentage);
        }

        public void Dispose()
        {
        }
    }

}
