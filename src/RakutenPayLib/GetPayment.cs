/*
 * Sends getPayment requests by order number through Connect and keeps the deserialized replies in
 * Responses. Requests can be queued from single numbers, from lists or as ready request objects.
 * The public execute(string) instead sends one order at once and returns its reply without storing
 * it. Unlike GetOrder, this class creates its own Rpay_Log from the user and store ids.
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
    #region getPayment
    public class GetPayment
    {
        #region メンバ
        private List<RequestJson.getPayment> _Requests;
        private List<ResponseJson.getPayment> _Responses;
        private Rpay_Log log;
        #endregion

        #region プロパティ
        public List<ResponseJson.getPayment> Responses { get { return this._Responses; } }
        #endregion

        string LicenseKey = "";
        string ServiceSecret = "";
        public GetPayment(string UserId, string StoreId, string LicenseKey, string ServiceSecret)
        {
            this._Requests = new List<RequestJson.getPayment>();
            this._Responses = new List<ResponseJson.getPayment>();
            // Decrypted with the user and store ids, the same pair the settings form uses when it
            // encrypts keys.
            this.LicenseKey = Library.Decrypt(LicenseKey, UserId, StoreId);
            this.ServiceSecret = ServiceSecret;
            log = new Rpay_Log(UserId, StoreId);
        }

        public void AddRequest(string OrderNumber)
        {
            RequestJson.getPayment request = new RequestJson.getPayment();
            request.orderNumber = OrderNumber;
            this.AddRequest(request);
        }
        /// <summary>
        /// Each number becomes its own request, in list order; an empty list queues nothing.
        /// </summary>
        public void AddRequest(List<string> OrderNumbers)
        {
            foreach (string OrderNumber in OrderNumbers)
                this.AddRequest(OrderNumber);
        }
        public void AddRequest(RequestJson.getPayment request)
        {
            this._Requests.Add(request);
        }

        public bool executes()
        {
            // Each call sends only the first queued request: it returns true once that request is
            // sent and dequeued, and false when the queue is empty, so draining the queue takes
            // one call per request.
            while (this._Requests.Count > 0)
            {
                if (this.execute(this._Requests.First()))
                {
                    this._Requests.RemoveAt(0);
                    return true;
                }
                else
                    return false;
            }
            return false;
        }

        public ResponseJson.getPayment execute(string OrderNumber)
        {
            RequestJson.getPayment request = new RequestJson.getPayment();
            request.orderNumber = OrderNumber;
            Connect connect = new Connect();
            connect.CreateAuthKey(this.ServiceSecret, this.LicenseKey);
            // Same line-break normalisation as GetOrder: escaped \r\n is collapsed to \n, then
            // every \n is expanded to \r\n.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseJson.getPayment>(connect.ToApi<RequestJson.getPayment, string>(ApiEndpoint.getPayment, request, this.log).Item2.Replace("\\r\\n", "\\n").Replace("\\n", "\\r\\n"));
        }

        private bool execute(RequestJson.getPayment request)
        {
            Connect connect = new Connect();
            connect.CreateAuthKey(this.ServiceSecret, this.LicenseKey);
            // Unlike GetOrder.execute, no Shift JIS character conversion runs here before parsing.
            ResponseJson.getPayment responses = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseJson.getPayment>(connect.ToApi<RequestJson.getPayment, string>(ApiEndpoint.getPayment, request, this.log).Item2.Replace("\\r\\n", "\\n").Replace("\\n", "\\r\\n"));
            this._Responses.Add(responses);
            return true;
        }
    }
    #endregion

}
