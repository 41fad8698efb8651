/*
 * Queues getOrder requests, posts each one through Connect with a key built from the service
 * secret and the decrypted license key, and collects the deserialized replies for CSV export. The
 * caller adds requests, calls executes, then ExportCsv, which hands the collected responses to the
 * JsonCsvConverter. getShippingModel and getStatus send one request directly and return its reply
 * without touching the queue or the response list.
 */
using RestSharp;
using RestSharp.Serializers;
using RestSharp.Deserializers;
using System;
using System.Collections.Generic;
using System.Reflection;//必要
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Linq.Expressions;
namespace RakutenPayLib
{
    #region 本部
    public class GetOrder
    {
        #region メンバ
        private JsonCsvConverter.GetOrder converter;
        private List<RequestJson.getOrder> _Requests;
        private List<ResponseJson.getOrder> _Responses;
        private Rpay_Log log;
        #endregion
        #region プロパティ
        /// <summary>
        /// Exposes the live list, so callers see responses as soon as executes adds them.
        /// </summary>
        public List<ResponseJson.getOrder> Reponses { get { return this._Responses; } }
        #endregion
        string LicenseKey = "";
        string ServiceSecret = "";
        public GetOrder(string UserId, string StoreId, string LicenseKey, string ServiceSecret, Rpay_Log log)
        {
            this.converter = new JsonCsvConverter.GetOrder();
            this._Requests = new List<RequestJson.getOrder>();
            this._Responses = new List<ResponseJson.getOrder>();
            // The license key arrives encrypted with the user and store ids and is decrypted once
            // here; the service secret is used as given.
            this.LicenseKey = Library.Decrypt(LicenseKey, UserId, StoreId);
            this.ServiceSecret = ServiceSecret;
            this.log = log;
        }

        /// <summary>
        /// getOrderテンプレートの追加
        /// </summary>
        /// <param name="request">getOrderテンプレート</param>
        public void AddReqeust(RequestJson.getOrder request)
        {
            this._Requests.Add(request);
        }

        /// <summary>
        /// リクエストをエンドポイントをPOSTします
        /// </summary>
        /// <returns>通信の成功/失敗</returns>
        public bool executes()
        {
            bool Success = true;
            while (this._Requests.Count > 0)
            {
                // Requests are taken from the front in order and removed only after execute
                // reports success; execute as written always returns true, so the loop ends once
                // the queue is empty.
                if (this.execute(this._Requests.First()))
                    this._Requests.RemoveAt(0);
                else
                    Success = false;
            }
            return Success;
        }
        public ResponseJson.getOrder getShippingModel(RequestJson.getOrder request)
        {
            Connect connect = new Connect();
            connect.CreateAuthKey(this.ServiceSecret, this.LicenseKey);
            // Escaped line breaks inside the JSON text are normalised: \r\n first becomes \n, then
            // every \n becomes \r\n, so both "a\r\nb" and "a\nb" end up as "a\r\nb".
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseJson.getOrder>(connect.ToApi<RequestJson.getOrder, string>(ApiEndpoint.getOrder, request, this.log).Item2.Replace("\\r\\n", "\\n").Replace("\\n", "\\r\\n"));
        }
        public ResponseJson.getOrder getStatus(RequestJson.getOrder request)
        {
            Connect connect = new Connect();
            connect.CreateAuthKey(this.ServiceSecret, this.LicenseKey);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseJson.getOrder>(connect.ToApi<RequestJson.getOrder, string>(ApiEndpoint.getOrder, request, this.log).Item2.Replace("\\r\\n", "\\n").Replace("\\n", "\\r\\n"));
        }

        /// <summary>
        /// リクエストされたものをcsvに書き出します。
        /// </summary>
        /// <param name="FilePath">保存です</param>
        public void ExportCsv(string FilePath)
        {
            // Every call passes the full response list, including responses that an earlier call
            // already passed.
            this.converter.AddJson(this._Responses);
            this.converter.ExportCsv(FilePath);
        }

        /// <summary>
        /// リクエストをエンドポイントをPOSTします
        /// 
        /// リクエストされたものを_Resoponsesに保存保存。
        /// </summary>
        /// <param name="request">ペイメントテンプレート</param>
        /// <returns>成功したらtrue</returns>
        private bool execute(RequestJson.getOrder request)
        {
            Connect connect = new Connect();
            connect.CreateAuthKey(this.ServiceSecret, this.LicenseKey);
            string jsonString = connect.ToApi<RequestJson.getOrder, string>(ApiEndpoint.getOrder, request, this.log).Item2;
            // The order matters: collapsing \r\n to \n before expanding \n to \r\n keeps an
            // existing \r\n from turning into \r\r\n.
            jsonString = jsonString.Replace(@"\r\n", @"\n");
            jsonString = jsonString.Replace(@"\n", @"\r\n");

            // The text goes through Library.ConvertUnicodeCharToShiftJis before parsing, a step
            // that getShippingModel and getStatus do not take.
            jsonString = Library.ConvertUnicodeCharToShiftJis(jsonString);

            var Responses = JsonConvert.DeserializeObject<ResponseJson.getOrder>(jsonString);
            this._Responses.Add(Responses);

            return true;
        }
    }
    #endregion
}
