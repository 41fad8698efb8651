/*
 * Talks to a configuration and logging web service with JSON POST requests. Each public static
 * method fills one of the nested DataContract request types, builds a URL from ServiceMethod,
 * ServiceHost and a path, and hands both to ToApi. ToApi posts synchronously and deserializes the
 * body into the requested result type. Several endpoints share one URL and are told apart by a
 * Type field such as GET, UPDATE or RESET. ToApi builds its User-Agent from two static fields:
 * Agent, set by GetRpayUserInfo, and UUid, set by LogWrite. Every request therefore carries
 * whichever user and log id were set last, and Rpay_Log instances reach this class only through
 * LogWrite.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using Newtonsoft.Json.Converters;
using RakutenPayLib.RequestJson;
using RestSharp;
using RestSharp.Serializers;
using System.Threading;
using System.Windows.Forms;
using System.Net.Http.Headers;
using System.Security.Cryptography;

namespace RakutenPayLib
{
    public class ServerConfig
    {
        /// <summary>
        /// Both settings are read once, when the class is first touched. A missing key falls back
        /// to the literal, and every URL is scheme plus host plus path, for example ServiceMethod +
        /// ServiceHost + "/api/users".
        /// </summary>
        static private string ServiceMethod = System.Configuration.ConfigurationManager.AppSettings["ServiceMethod"] ?? "https://";
        static private string ServiceHost = System.Configuration.ConfigurationManager.AppSettings["ServiceHost"] ?? "rpay.test.service.example";
        /// <summary>
        /// Agent and UUid are shared by the whole process and form the User-Agent "Agent:UUid" of
        /// each ToApi call. With Agent "u1" and UUid "abc" it reads "u1:abc"; before either is set
        /// it is just ":".
        /// </summary>
        static string Agent = "";
        static string UUid = "";
        static public int Retry = 10;
        static public int WaitTime = 800;
        static public int TimeOut = 5000;

        [Conditional("DEBUG")]
        static public void HttpsToHttp()
        {
        }

        /// <summary>
        /// Request body for /api/version, filled by SetRpayUserInstallVersion.
        /// </summary>
        [DataContract]
	    public class JsonSetRpayUserInstalledVersion
	    {
	        [DataMember]
	        public string UserId { get; set; }
	        [DataMember]
	        public string Module { get; set; }
	        [DataMember]
	         public string Version { get; set; }
	        [DataMember]
	         public string Performer { get; set; }
	    }

        /// <summary>
        /// Request body for /api/users; GetRpayUserInfo always sends Type "GET".
        /// </summary>
        [DataContract]
        public class JsonGetRpayUserInfo
        {
            [DataMember]
            public string Type { get; set; }
            [DataMember]
            public string UserId { get; set; }
        }

        /// <summary>
        /// Reply of /api/users: Message belongs to the error case and UserId, Stores and bulk to
        /// the success case, with Status telling the caller which one to read.
        /// </summary>
        [DataContract]
        public class JsonGetRpayUserInfoResult
        {
            [DataMember]
            public string Status { get; set; }
            // Error
            [DataMember]
            public string Message { get; set; }

            // Success
            [DataMember]
            public string UserId { get; set; }
            [DataMember]
            public List<RpayStore> Stores { get; set; }

            [DataMember]
            public bool bulk { get; set; }

            /// <summary>
            /// One entry of Stores, with the store's credentials and a set of per-store boolean
            /// flags; unlike its neighbours it has no DataContract attribute of its own.
            /// </summary>
            public class RpayStore
            {
                [DataMember]
                public string StoreId { get; set; }
                [DataMember]
                public string LicenseKey { get; set; }
                [DataMember]
                public string ServiceSecret { get; set; }
                [DataMember]
                public string StoreName { get; set; }
                [DataMember]
                public bool AllPaymentMethod { get; set; }
                [DataMember]
                public bool Auto { get; set; }

                [DataMember]
                public bool PaidUpdate { get; set; }
                [DataMember]
                public bool GetStatusRequestPrice { get; set; }

                [DataMember]
                public bool TimeChecker { get; set; }

            }
        }

        /// <summary>
        /// Request shape for store info with the same Type, UserId and StoreId layout as the other
        /// store requests; no method in this class builds it.
        /// </summary>
        [DataContract]
        public class JsonGetRpayStoreInfo
        {
            [DataMember]
            public string Type { get; set; }
            [DataMember]
            public string UserId { get; set; }
            [DataMember]
            public string StoreId { get; set; }
        }

        [DataContract]
        public class JsonGetRpayStoreInfoResult
        {
            [DataMember]
            public string Status { get; set; }
            // Error
            [DataMember]
            public string Message { get; set; }

            // Success
            [DataMember]
            public string StoreId { get; set; }
            [DataMember]
            public string LicenceKey { get; set; }
        }

        /// <summary>
        /// Request body for /api/stores, filled by UpdateRpayStoreInfo with Type "UPDATE".
        /// </summary>
        [DataContract]
        public class JsonUpdateRpayStoreInfo
        {
            [DataMember]
            public string Type { get; set; }
            [DataMember]
            public string UserId { get; set; }
            [DataMember]
            public string StoreId { get; set; }
            [DataMember]
            public string StoreName { get; set; }
            [DataMember]
            public string LicenseKey { get; set; }
            [DataMember]
            public bool TimeChecker { get; set; }
        }

        /// <summary>
        /// Request body for the GET call on /api/storedatetimes.
        /// </summary>
        [DataContract]
        public class JsonGetRpayStoreDatetimeInfo
        {
            [DataMember]
            public string Type { get; set; }
            [DataMember]
            public string UserId { get; set; }
            [DataMember]
            public string StoreId { get; set; }
        }

        /// <summary>
        /// Reply of the GET call, which holds the window both as DateTime values and as separate
        /// Iso string fields.
        /// </summary>
        [DataContract]
        public class JsonGetRpayStoreDatetimeInfoResult
        {
            [DataMember]
            public string Status { get; set; }

            [DataMember]
            public DateTime StartDatetime { get; set; }
            [DataMember]
            public DateTime LastDatetime { get; set; }

            [DataMember]
            public string IsoStartDatetime { get; set; }
            [DataMember]
            public string IsoLastDatetime { get; set; }
        }
        /// <summary>
        /// Shared by the UPDATE and RESET calls on /api/storedatetimes; RESET never assigns
        /// LastDatetime.
        /// </summary>
        [DataContract]
        public class JsonUpdateRpayStoreDatetimeInfo
        {
            [DataMember]
            public string Type { get; set; }
            [DataMember]
            public string UserId { get; set; }
            [DataMember]
            public string StoreId { get; set; }
            [DataMember]
            public DateTime StartDatetime { get; set; }
            [DataMember]
            public DateTime LastDatetime { get; set; }
        }
        [DataContract]
        public class JsonUpdateRpayStoreDatetimeInfoResult
        {
            [DataMember]
            public string Status { get; set; }
            [DataMember]
            public DateTime StartDatetime { get; set; }
            [DataMember]
            public DateTime LastDatetime { get; set; }
        }

        [DataContract]
        public class JsonUpdateRpayStoreInfoResult
        {
            [DataMember]
            public string Status { get; set; }
            // Error
            [DataMember]
            public string Message { get; set; }
        }

        /// <summary>
        /// Public fields rather than properties, still marked DataMember, carrying just the user
        /// and store ids.
        /// </summary>
        [DataContract]
        public class JsonGetStatusRequestPrice
        {
            [DataMember]
            public string UserId;
            [DataMember]
            public string StoreId;
        }

        [DataContract]
        public class JsonSkipGetPayment
        {
            [DataMember]
            public string UserId;
            [DataMember]
            public string StoreId;
        }

        /// <summary>
        /// The bool comes from deserializing the body, and ToApi yields false for a body that is
        /// not a JSON boolean. A false here can therefore mean either "no" or "no usable answer";
        /// the IRestResponse tells the two apart.
        /// </summary>
        static public (IRestResponse, bool) GetStatusRequestPrice(string UserId, string StoreId)
        {
            string url = ServerConfig.ServiceMethod + ServerConfig.ServiceHost + "/api/stores/getstatus/requestprice";

            var json = new JsonGetStatusRequestPrice();
            json.UserId = UserId;
            json.StoreId = StoreId;

            return (ToApi<JsonGetStatusRequestPrice, bool>(url, json));
        }

        /// <summary>
        /// Same shape and same false-on-unreadable-body rule as GetStatusRequestPrice, on its own
        /// path.
        /// </summary>
        static public (IRestResponse, bool) SkipGetPayment(string UserId, string StoreId)
        {
            string url = ServerConfig.ServiceMethod + ServerConfig.ServiceHost + "/api/stores/getstatus/skipgetpayment";

            var json = new JsonSkipGetPayment();
            json.UserId = UserId;
            json.StoreId = StoreId;

            return (ToApi<JsonSkipGetPayment, bool>(url, json));
        }

        /// <summary>
        /// The three datetime methods all post to /api/storedatetimes and differ only in Type and
        /// in which dates they fill.
        /// </summary>
        static public (IRestResponse, JsonUpdateRpayStoreDatetimeInfoResult) UpdateRpayStoreDatetimeInfo(string UserId, string StoreId, DateTime StartDatetime, DateTime LastDatetime)
        {
            string url = ServerConfig.ServiceMethod + ServerConfig.ServiceHost + "/api/storedatetimes";

            var json = new JsonUpdateRpayStoreDatetimeInfo();
            json.Type = "UPDATE";
            json.UserId = UserId;
            json.StoreId = StoreId;
            json.StartDatetime = StartDatetime;;
            json.LastDatetime = LastDatetime;

            return (ToApi<JsonUpdateRpayStoreDatetimeInfo, JsonUpdateRpayStoreDatetimeInfoResult>(url, json));
        }

        /// <summary>
        /// LastDatetime is left unassigned, so it goes out as default(DateTime), which is
        /// DateTime.MinValue.
        /// </summary>
        static public (IRestResponse, JsonUpdateRpayStoreDatetimeInfoResult) ResetRpayStoreDatetimeInfo(string UserId, string StoreId, DateTime StartDatetime)
        {
            string url = ServerConfig.ServiceMethod + ServerConfig.ServiceHost + "/api/storedatetimes";

            var json = new JsonUpdateRpayStoreDatetimeInfo();
            json.Type = "RESET";
            json.UserId = UserId;
            json.StoreId = StoreId;
            json.StartDatetime = StartDatetime; ;

            return (ToApi<JsonUpdateRpayStoreDatetimeInfo, JsonUpdateRpayStoreDatetimeInfoResult>(url, json));
        }

        static public (IRestResponse, JsonGetRpayStoreDatetimeInfoResult) GetRpayStoreDatetimeInfo(string UserId, string StoreId)
        {
            string url = ServerConfig.ServiceMethod + ServerConfig.ServiceHost + "/api/storedatetimes";

            var json = new JsonGetRpayStoreDatetimeInfo();
            json.Type = "GET";
            json.UserId = UserId;
            json.StoreId = StoreId;

            return (ToApi<JsonGetRpayStoreDatetimeInfo, JsonGetRpayStoreDatetimeInfoResult>(url, json));
        }

        /// <summary>
        /// The result of ToApi is discarded, so nothing tells the caller whether the version was
        /// recorded; Performer is built as machine@user, the same way Rpay_Log builds it.
        /// </summary>
        static public void SetRpayUserInstallVersion(string UserId, string Module, string installedVersion)
        {
            string url = ServerConfig.ServiceMethod + ServerConfig.ServiceHost + "/api/version";

            var json = new JsonSetRpayUserInstalledVersion();
            json.UserId = UserId;
            json.Module = Module;
            json.Version = installedVersion;
            json.Performer = System.Environment.MachineName + "@" + System.Environment.UserName;

            ToApi<JsonSetRpayUserInstalledVersion, string>(url, json);
        }

        /// <summary>
        /// Setting Agent before the post makes this request, and every later ToApi call including
        /// log posts, carry this UserId in the User-Agent until it is set again.
        /// </summary>
        static public (IRestResponse rest, JsonGetRpayUserInfoResult JsonResult) GetRpayUserInfo(string UserId)
        {
            string url = ServerConfig.ServiceMethod + ServerConfig.ServiceHost + "/api/users";
            Agent = UserId;

            var json = new JsonGetRpayUserInfo();
            json.Type = "GET";
            json.UserId = UserId;

            return (ToApi<JsonGetRpayUserInfo, JsonGetRpayUserInfoResult>(url, json));
        }

        /// <summary>
        /// The license key is sent exactly as passed in; this method does no encryption or
        /// decryption of it.
        /// </summary>
        static public (IRestResponse, JsonUpdateRpayStoreInfoResult) UpdateRpayStoreInfo(string UserId, string StoreId, string StoreName, string LicenseKey, bool TimeChecker)
        {
            string url = ServerConfig.ServiceMethod + ServerConfig.ServiceHost + "/api/stores";

            var json = new JsonUpdateRpayStoreInfo();
            json.Type = "UPDATE";
            json.UserId = UserId;
            json.StoreId = StoreId;
            json.StoreName = StoreName;
            json.LicenseKey = LicenseKey;
            json.TimeChecker = TimeChecker;

            return (ToApi<JsonUpdateRpayStoreInfo, JsonUpdateRpayStoreInfoResult>(url, json));
        }

        /// <summary>
        /// One log line as posted to /api/logs; every member is a string, including DateTime, which
        /// LogWrite fills with formatted text.
        /// </summary>
        [DataContract]
        private class LogRecord
        {
            [DataMember] public string Uid { get; set; }
            [DataMember] public string UserId { get; set; }
            [DataMember] public string StoreId { get; set; }
            [DataMember] public string Performer { get; set; }
            [DataMember] public string MachineInfo { get; set; }
            [DataMember] public string Type { get; set; }
            [DataMember] public string ExecType { get; set; }
            [DataMember] public string ExecName { get; set; }
            [DataMember] public string Message { get; set; }
            [DataMember] public string InFile { get; set; }
            [DataMember] public string OutFile { get; set; }
            [DataMember] public string DateTime { get; set; }

            public LogRecord()
            {
                Initializer();
            }

            private void Initializer()
            {
                Uid = "";
                UserId = "";
                StoreId = "";
                Performer = "";
                MachineInfo = "";
                Type = "";
                ExecName = "";
                ExecType = "";
                Message = "";
                InFile = "";
                OutFile = "";
                DateTime = "";
            }

            /// <summary>
            /// Every field starts as "" and a null argument leaves it at "", so no field of a
            /// record built here is null. For example, a plain LogWrite call with no files sends
            /// InFile and OutFile as "". ExecName precedes ExecType in this parameter list, and
            /// LogWrite passes them in that order.
            /// </summary>
            public LogRecord(string Uid, string UserId, string StoreId, string Performer, string MachineInfo, string Type, string ExecName, string ExecType, string Message, string InFile, string OutFile, string DateTime)
            {
                Initializer();
                if (Uid != null)
                {
                    this.Uid = Uid;
                }
                if (UserId != null)
                {
                    this.UserId = UserId;
                }
                if (StoreId != null)
                {
                    this.StoreId = StoreId;
                }
                if (Performer != null)
                {
                    this.Performer = Performer;
                }
                if (MachineInfo != null)
                {
                    this.MachineInfo = MachineInfo;
                }
                if (Type != null)
                {
                    this.Type = Type;
                }
                if (ExecName != null)
                {
                    this.ExecName = ExecName;
                }
                if (ExecType != null)
                {
                    this.ExecType = ExecType;
                }
                if (Message != null)
                {
                    this.Message = Message;
                }
                if (InFile != null)
                {
                    this.InFile = InFile;
                }
                if (OutFile != null)
                {
                    this.OutFile = OutFile;
                }
                if (DateTime != null)
                {
                    this.DateTime = DateTime;
                }
            }

            private string Escape(string value)
            {
                return value.Replace("\\", "\\\\");
            }
        }

        /// <summary>
        /// ExecName is the object's full type name, "::" and the method name. An instance of
        /// RakutenPayLib.SearchOrder with method execute gives
        /// "RakutenPayLib.SearchOrder::execute". Both obj and method are dereferenced, so neither
        /// may be null.
        /// </summary>
        static public void LogWrite(string Uid, string UserId, string StoreId, string Performer, string MachineInfo, string type, string ExecType, object obj, MethodBase method, string message, string infile, string outfile)
        {
                string ExecName = "";
                ExecName = obj.GetType().FullName + "::" + method.Name;

                // Set before the post, so this log request and all later ToApi calls carry this
                // Uid in the User-Agent until another log line replaces it.
                UUid = Uid;

                string url = ServerConfig.ServiceMethod + ServerConfig.ServiceHost + "/api/logs";

                // The timestamp is the client's local time to the second, sent as text.
                var json = new LogRecord(Uid, UserId, StoreId, Performer, MachineInfo, type, ExecName, ExecType, message, infile, outfile, System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                ToApi<LogRecord, string>(url, json);
        }

        private class HttpResponseModel
        {
            public HttpStatusCode StatusCode { get; set; }

            public string Response { get; set; }

        }

        async static private Task<HttpResponseModel> HttpPostJson(string url, string data)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);

            using (var client = new HttpClient())
            {
                HttpResponseModel response = new HttpResponseModel();

                client.Timeout = TimeSpan.FromMilliseconds(TimeOut);

                var content = new StringContent(data, Encoding.UTF8, "application/json");

                var result = await client.PostAsync(url, content);
                response.StatusCode = result.StatusCode;
                response.Response = await result.Content.ReadAsStringAsync();
                return response;
            }
        }

        private static bool OnRemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// T1 is the request body type and T2 the expected reply type; the raw IRestResponse is
        /// returned alongside, so callers can check status and content when the parsed value is
        /// default.
        /// </summary>
        static public (IRestResponse, T2) ToApi<T1, T2>(string url, T1 json)
        {
                // These are process-wide ServicePointManager settings, assigned again on each
                // call. The callback accepts a server certificate only when there are no SSL
                // policy errors.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);

                var client = new RestClient();
                var request = new RestRequest();

                client.UserAgent = Agent + ":" + UUid;
                client.BaseUrl = new Uri(url);
                request.AddJsonBody(json);
                request.JsonSerializer = NewtonsoftJsonSerializer.Default;
                // The caller's thread waits here, but Application.DoEvents runs every 50 ms so
                // Windows messages keep being processed. Other UI event handlers, including ones
                // that start another ToApi call, can therefore run before this call returns.
                var task = client.ExecutePostTaskAsync(request);
                while (!task.IsCompleted)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }

                // A body that is empty or not valid JSON for T2 (a network failure or an error
                // page) gives the default value of T2, so the caller can inspect the response.
                T2 result = default(T2);
                try
                {
                    result = JsonConvert.DeserializeObject<T2>(task.Result.Content);
                }
                catch (JsonException)
                {
                }
                // task.Result is read only after IsCompleted is true, so it does not block at this
                // point.
                return (task.Result, result);
        }
    }
}
