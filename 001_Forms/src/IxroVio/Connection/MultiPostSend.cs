using IxroVio.Data;
using IxroVio.Forms;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace IxroVio.Connection
{
    public class MultiPostSend
    {
        public MultipartFormDataContent content = new MultipartFormDataContent();

        public string resp;
        public byte[] fileresp;
        public string tempFname = "temp";
        public string act = "no action";
        public void AddParam(string name,string value,MultiParamType type = MultiParamType.Field,byte[] cont = null)
        {
            try
            {
                switch (type)
                {
                    case MultiParamType.File:
                        var fileContent = new ByteArrayContent(cont);
                        fileContent.Headers.Remove("Content-Disposition");
                        fileContent.Headers.Add("Content-Disposition", "form-data; name=\"" + name + "\"; filename=\"" + value + "\"");
                        fileContent.Headers.Add("Content-Type", "application/octet-stream");
                        content.Add(fileContent, "\"" + name + "\"", value);
                        break;


                        case MultiParamType.Field:
                        var stringContent = new StringContent(value);
                        stringContent.Headers.Remove("Content-Type");
                        content.Add(stringContent, "\"" + name + "\"");

                        if (name == "action")
                        {
                            act = value;
                        }

                        break;
                }
            }
            catch(Exception ex)
            {
                content.Add(new StringContent(ex.Message), "error_open_file");
            }
        }

        public async Task<string> GetClearResp(string _url,bool GETMethod = false,int time = 0)
        {

            HttpClientHandler hndl = new HttpClientHandler();
            hndl.UseCookies = false;

            HttpClient client = new HttpClient(hndl);

            client.BaseAddress = new Uri(_url);

            HttpMethod method = HttpMethod.Post;
            if (GETMethod)
            {
                method = HttpMethod.Get;
            }

            HttpRequestMessage request = new HttpRequestMessage(method, _url);
            if (!GETMethod)
            {
                request.Content = content;
            }
            if(time>0)
            {
                client.Timeout = new TimeSpan(0, 0, time);
            }

            var response = await client.SendAsync(request);

            if (!GETMethod)
            {
                resp = await response.Content.ReadAsStringAsync();
            }
            else
            {
                resp = await response.Content.ReadAsStringAsync();
            }

            return resp;
        }

        public async Task<bool> PingInternet(string _url = "https://google.com")
        {
            try
            {
                HttpClientHandler hndl = new HttpClientHandler();
                hndl.UseCookies = false;

                HttpClient client = new HttpClient(hndl);

                client.BaseAddress = new Uri(_url);
                client.Timeout = new TimeSpan(0, 0, 45);
                HttpResponseMessage response = await client.GetAsync(_url);

                if(response.StatusCode != HttpStatusCode.GatewayTimeout)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch
            {
                return false;
            }
           
        }

        public async Task<string> GetResp(string _url,bool GETMethod = false,int time = 0)
        {
            if(_url == "http://socket.service.example")
            {
                _url = "https://socket.service.example";
            }

            string XCOMPANYID = Convert.ToBase64String(Encoding.UTF8.GetBytes(SessionInfo.Instance.company_id.ToString()));

            HttpClientHandler hndl = new HttpClientHandler();
            hndl.UseCookies = false;

            HttpClient client = new HttpClient(hndl);
            client.DefaultRequestHeaders.Add("XESTTOKEN", SessionInfo.Instance.XUSERToken);
            client.DefaultRequestHeaders.Add("XESTSERVERTOKEN", SessionInfo.Instance.GetServerToken(WFSettings.Instance.dfc));
            client.DefaultRequestHeaders.Add("X-Company-Id", XCOMPANYID);
            client.DefaultRequestHeaders.Add("Cookie", "est_session=" + SessionInfo.Instance.Session);

            if (_url.Contains("ws.service.example"))
            {
                client.DefaultRequestHeaders.Add("Cookie", "session=" + SessionInfo.Instance.Session);
            }

            client.BaseAddress = new Uri(_url);

            HttpMethod method = HttpMethod.Post;
            if (GETMethod)
            {
                method = HttpMethod.Get;
            }

            HttpRequestMessage request = new HttpRequestMessage(method, _url);
            if(!GETMethod)
            request.Content = content;

            if (time > 0)
            {
                client.Timeout = new TimeSpan(0, 0, time);
            }

                HttpResponseMessage response = new HttpResponseMessage();
            if (_url == "http://socket.service.example")
            {
                 response = await client.SendAsync(request);
            }
            else
            {
                response = await client.SendAsync(request);
            }

            if (!GETMethod)
            {
                resp = await response.Content.ReadAsStringAsync();
            }
            else
            {
                byte[] bres = await response.Content.ReadAsByteArrayAsync();

                bres = CompressImage(bres);
                resp = Convert.ToBase64String(bres);
            }

            return resp;
        }



        public async Task<byte[]> GetFile(string _url, bool GETMethod = false, int time = 0)
        {
            HttpClientHandler hndl = new HttpClientHandler();
            hndl.UseCookies = false;

            HttpClient client = new HttpClient(hndl);
            client.DefaultRequestHeaders.Add("Cookie", "est_session=" + SessionInfo.Instance.Session);

            string XCOMPANYID = Convert.ToBase64String(Encoding.UTF8.GetBytes(SessionInfo.Instance.company_id.ToString()));

                client.DefaultRequestHeaders.Add("XESTTOKEN", SessionInfo.Instance.XUSERToken);
                client.DefaultRequestHeaders.Add("XESTSERVERTOKEN", SessionInfo.Instance.GetServerToken(WFSettings.Instance.dfc));
                client.DefaultRequestHeaders.Add("X-Company-Id", XCOMPANYID);

            client.BaseAddress = new Uri(_url);

            HttpMethod method = HttpMethod.Post;
            if (GETMethod)
            {
                method = HttpMethod.Get;
            }

            HttpRequestMessage request = new HttpRequestMessage(method, _url);
            if (!GETMethod)
                request.Content = content;

            if (time > 0)
            {
                client.Timeout = new TimeSpan(0, 0, time);
            }

            var response =  await client.SendAsync(request);

            fileresp = await response.Content.ReadAsByteArrayAsync();

            return fileresp;
        }

        public async Task<byte[]> GetFile1(string _url, bool GETMethod = false, int time = 0)
        {
            HttpClientHandler hndl = new HttpClientHandler();
            hndl.UseCookies = false;

            HttpClient client = new HttpClient(hndl);
            client.DefaultRequestHeaders.Add("Cookie", "est_session=" + SessionInfo.Instance.Session);

            string XCOMPANYID = Convert.ToBase64String(Encoding.UTF8.GetBytes(SessionInfo.Instance.company_id.ToString()));

            client.DefaultRequestHeaders.Add("XESTTOKEN", SessionInfo.Instance.XUSERToken);
            client.DefaultRequestHeaders.Add("XESTSERVERTOKEN", SessionInfo.Instance.GetServerToken(WFSettings.Instance.dfc));
            client.DefaultRequestHeaders.Add("X-Company-Id", XCOMPANYID);

            client.BaseAddress = new Uri(_url);

            HttpMethod method = HttpMethod.Post;
            if (GETMethod)
            {
                method = HttpMethod.Get;
            }

            HttpRequestMessage request = new HttpRequestMessage(method, _url);
            if (!GETMethod)
                request.Content = content;

            if (time > 0)
            {
                client.Timeout = new TimeSpan(0, 0, time);
            }

            var response = await client.SendAsync(request);

            fileresp = await response.Content.ReadAsByteArrayAsync();

            return fileresp;
        }

        public void GetRespWithoutResult(string _url)
        {
            HttpClient client = new HttpClient();
            Task.Run(() => client.PostAsync(_url, content));

        }

        private byte[] CompressImage(byte[] cont)
        {
            if(cont.Length > 1000000)
            {
                try
                {
                    Bitmap bmp = null;
                    using (MemoryStream ms = new MemoryStream(cont))
                    {
                        bmp = new Bitmap(ms);

                        if (bmp != null)
                        {
                            using (MemoryStream myResult = new MemoryStream())
                            {
                                ImageCodecInfo imgEncoder;
                                System.Drawing.Imaging.Encoder encoder = System.Drawing.Imaging.Encoder.Quality;



                                EncoderParameter encoderParameter = new EncoderParameter(encoder, 20L);
                                imgEncoder = ImageCodecInfo.GetImageEncoders().FirstOrDefault(o => o.FormatID == bmp.RawFormat.Guid);

                                EncoderParameters encoderParameters = new EncoderParameters(1);
                                encoderParameters.Param[0] = encoderParameter;

                                bmp.Save(myResult, imgEncoder, encoderParameters);

                                cont = myResult.ToArray();
                                myResult.Close();
                            }
                        }

                        ms.Close();
                    }
                }
                catch (IOException e)
                {
                    string s = e.Message;
                }
                catch (Exception ex)
                {
                    string s = ex.Message;
                }
            }

            return cont;
        }

        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            return ImageCodecInfo.GetImageDecoders().SingleOrDefault(x => x.FormatID == format.Guid);
        }


    }

}
