/*
 * Sends JSON POST requests to the API with an Authorization header built by CreateAuthKey, either
 * through HttpClient or through RestSharp. CreateAuthKey must run first: both send paths add
 * AuthKey as it stands, and it starts out empty. Both paths set the process-wide
 * ServicePointManager to TLS 1.2 and install a certificate callback that accepts only certificates
 * with no policy errors.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers;
using System;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RakutenPayLib
{
    /// <summary>
    /// Handles the HTTP calls to the API. The default constructor sets a timeout of 10000 ms, a
    /// Retry of 10 and a WaitTime of 500; only TimeOut is used in this class.
    /// </summary>
    public class Connect
    {
        private int TimeOut;
        private int Retry;
        private int WaitTime;

        /// <summary>
        /// Authorization header value; stays empty until CreateAuthKey runs.
        /// </summary>
        private string AuthKey;

        public Connect()
        {
            this.TimeOut = 10000;
            this.Retry = 10;
            this.WaitTime = 500;
            this.AuthKey = string.Empty;
        }
        public Connect(int TimeOut, int Retry, int WaitTime)
        {
            this.TimeOut = TimeOut;
            this.Retry = Retry;
            this.WaitTime = WaitTime;
            this.AuthKey = string.Empty;
        }

        /// <summary>
        /// Joins secret and license key with a colon, Base64-encodes the UTF-8 bytes and prefixes
        /// the scheme. For example, secret a and key b give a:b, then YTpi, then ESA YTpi. It
        /// always returns true.
        /// </summary>
        public bool CreateAuthKey(string serviceSecret, string licenseKey)
        {
            string plainStr = serviceSecret + ":" + licenseKey;
            byte[] bytes = Encoding.UTF8.GetBytes(plainStr);
            var credential = Convert.ToBase64String(bytes);
            this.AuthKey = "ESA" + " " + credential;
            return true;
        }

        public async Task<HttpResponseModel> HttpPostJson(string url, string data)
        {
            // ServicePointManager settings are process-wide, so these lines affect every other
            // connection made in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            
            //証明書を検証する
            ServicePointManager.ServerCertificateValidationCallback = OnRemoteCertificateValidationCallback;
            
            
            using (HttpClient client = new HttpClient())
            {
                HttpResponseModel response = new HttpResponseModel();


                //タイムアウト指定
                client.Timeout = TimeSpan.FromMilliseconds(this.TimeOut);

                //AuthKey追加
                client.DefaultRequestHeaders.Add("Authorization", this.AuthKey);
                //JsonHeaderで送る
                StringContent content = new StringContent(data, Encoding.UTF8, "application/json");

                //HTTPのPOSTを行う
                HttpResponseMessage res = await client.PostAsync(url, content);

                // The status code and body are returned as they are, with no success check here.
                response.StatusCode = res.StatusCode;

                //返ってきた文字列を格納する
                response.Response = await res.Content.ReadAsStringAsync();
                return response;
            }
        }

 
        private static bool OnRemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a certificate only when the platform reports no policy errors.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }


        public (IRestResponse, T2) ToApi<T1, T2>(string url,  T1 data , Rpay_Log log )
        {

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            //証明書を検証する
            ServicePointManager.ServerCertificateValidationCallback = OnRemoteCertificateValidationCallback;

            var client = new RestClient();
            var request = new RestRequest();
            client.BaseUrl = new Uri(url);
            request.JsonSerializer = NewtonsoftJsonSerializer.Default;

            request.AddHeader("Authorization", this.AuthKey);
            request.RequestFormat = RestSharp.DataFormat.Json;
            request.AddHeader("Content-Type", "application/json; charset=utf-8");
            request.AddJsonBody(data);

            // The task is polled every 50 ms while Application.DoEvents processes pending Windows
            // messages, so a calling form keeps responding during the wait.
            var response = client.ExecutePostTaskAsync(request);

            while (!response.IsCompleted)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            var body = response.Result;

            // A failed call is only logged; the response is still returned and its content still
            // read.
            if (!body.IsSuccessful)
            {
                log.ErrorWrite("", this, System.Reflection.MethodInfo.GetCurrentMethod(), "[StatusCode]" + body.StatusCode.ToString() + "[Message]" + body.ErrorMessage);
            }
            // When T2 is string, the raw body is returned without parsing; any other T2 is
            // deserialized from the body with Json.NET.
            if (typeof(T2) == typeof(string))
            {

                return (response.Result, (T2)(object)response.Result.Content);
            }
            else
            {

                return (response.Result, JsonConvert.DeserializeObject<T2>(response.Result.Content));

            }

        }

        public class HttpResponseModel
        {
            public HttpStatusCode StatusCode { get; set; }
            public string Response { get; set; }
        }


    }
}
