using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace RakutenPay.Tests
{
    /// <summary>
    /// Sits on the programs' port (18080) in front of a stand-in started on another port, passes every
    /// request through unchanged and records its path and JSON body, so a test can see what the
    /// program asked for.
    /// </summary>
    public sealed class RecordingProxy : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly int target;
        private readonly List<(string path, JObject body)> requests = new List<(string, JObject)>();

        /// <summary>Requests whose JSON body this picks are not passed on but answered 502 Bad Gateway with no body.</summary>
        public Func<JObject, bool> Fail = body => false;

        public RecordingProxy(int target, int port = 18080)
        {
            this.target = target;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try { var context = listener.GetContext(); ThreadPool.QueueUserWorkItem(_ => Forward(context)); }
                    catch (Exception) { return; }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>The JSON bodies of the requests whose path ends with name (e.g. "searchOrder/").</summary>
        public List<JObject> Bodies(string name)
        {
            lock (requests) return requests.FindAll(r => r.path.EndsWith(name)).ConvertAll(r => r.body);
        }

        private void Forward(HttpListenerContext context)
        {
            var body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            var json = body.StartsWith("{") ? JObject.Parse(body) : null;
            lock (requests) requests.Add((context.Request.Url.AbsolutePath, json));
            if (json != null && Fail(json))
            {
                context.Response.StatusCode = (int)HttpStatusCode.BadGateway;
                context.Response.Close();
                return;
            }
            using (var client = new WebClient())
            {
                foreach (var header in new[] { "Authorization", "Content-Type", "User-Agent" })
                    if (context.Request.Headers[header] != null) client.Headers[header] = context.Request.Headers[header];
                try
                {
                    var reply = client.UploadData("http://127.0.0.1:" + target + context.Request.Url.PathAndQuery, "POST", Encoding.UTF8.GetBytes(body));
                    context.Response.ContentType = client.ResponseHeaders["Content-Type"];
                    context.Response.Close(reply, false);
                }
                catch (WebException error)
                {
                    context.Response.StatusCode = (int)((error.Response as HttpWebResponse)?.StatusCode ?? HttpStatusCode.BadGateway);
                    context.Response.Close();
                }
            }
        }

        public void Dispose() => listener.Close();
    }
}
