/*
 * Sends HTTP requests with a bearer token and a body held in the shared content field. AddParam
 * replaces content with a UTF-8 JSON string body when the type is Raw and ignores other types. It
 * must therefore run before GetResp or GetRespWithoutResult for that body to be sent. GetResp
 * posts content, or issues a GET, and stores the reply text in resp as well as returning it. Get
 * returns the raw response. GetRespWithoutResult starts a POST in the background without waiting.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace IxroVio.Data.SLACK
{
    public class SlackMultiPostSend
    {
        public HttpContent content = new MultipartFormDataContent();

        public string resp;

        public byte[] fileresp;

        public string tempFname = "temp";

        public string act = "no action";

        public void AddParam(string name, string value, SlackMultiParamType type, byte[] cont = null)
        {
            try
            {
                if (type == SlackMultiParamType.Raw)
                {
                    content = new StringContent(value, System.Text.Encoding.UTF8, "application/json");
                }
            } catch (Exception)
            {

            }
            
        }
        
        public async Task<string> GetResp(string _url
            , string token
            , bool GETMethod = false
            , int time = 0
            )
        {
            HttpClient httpClient;

           
            // Each call creates its own client with cookies turned off.
            httpClient = new HttpClient(new HttpClientHandler { UseCookies = false });

            httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
            // Content-Type is a content header, and the checked Add rejects it on request headers,
            // so the non-validating call is used.
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
            httpClient.BaseAddress = new Uri(_url);
            
            // Sets TLS 1.2 process-wide for ServicePointManager-based connections before sending.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            var method = HttpMethod.Post;

            if (GETMethod)
                method = HttpMethod.Get;
            HttpRequestMessage request = new HttpRequestMessage(method, _url);
            if (!GETMethod)
            {
                request.Content = new StringContent("");
                request.Content = content;
            }
            // time is in seconds. A value of 0 or less keeps the client's default timeout.
            if (time > 0) httpClient.Timeout = new TimeSpan(0, 0, time);
            HttpResponseMessage message = new HttpResponseMessage();
            message = await httpClient.SendAsync(request);
            resp = await message.Content.ReadAsStringAsync();


            return resp;
        }

        public async Task<HttpResponseMessage> Get(string _url)
        {
            HttpClient httpClient;


            httpClient = new HttpClient(new HttpClientHandler { UseCookies = false });
           httpClient.BaseAddress = new Uri(_url);
            
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            var method = HttpMethod.Get;

            HttpRequestMessage request = new HttpRequestMessage(method, _url);
            
            // TimeSpan(0, 0, 30000) is 30000 seconds, a little over eight hours.
            httpClient.Timeout = new TimeSpan(0, 0, 30000);
            HttpResponseMessage message = new HttpResponseMessage();
            message = await httpClient.SendAsync(request);

            return message;
        }
        
        public void GetRespWithoutResult(string _url)
        {
            HttpClient client = new HttpClient();
            // The task is not awaited, so the caller never sees the response or any failure.
            Task.Run(() => client.PostAsync(_url, content));
        }
    }
}
