/*
 * Wraps the order search API. The constructor decrypts the license key and prepares a logger;
 * execute and execute2 then post a RequestJson.SearchOrder through Connect and keep the parsed
 * reply in Response. execute handles one page and reports the HTTP outcome, while execute2 fetches
 * every page and merges them into the first reply. CheckLicenseKey is a standalone probe that
 * sends a one-record search to test a key without needing an instance.
 */
using Newtonsoft.Json;
using RakutenPayLib.RequestJson;
using static RakutenPayLib.ResponseJson;
using RestSharp;
using RestSharp.Serializers;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Security;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace RakutenPayLib
{
    public class SearchOrder
    {
        private ResponseJson.SearchOrder _Response;
        private IRestResponse _RestResponse;
        private Rpay_Log log;
        private string LicenseKey = "";
        private string ServiceSecret = "";

        public SearchOrder(string UserId, string StoreId, string LicenseKey, string ServiceSecret)
        {
            // The key is decrypted once here with UserId and StoreId as inputs, while
            // ServiceSecret is kept as given; both feed Connect.CreateAuthKey again on every
            // request this instance makes.
            this.LicenseKey = Library.Decrypt(LicenseKey, UserId, StoreId);
            this.ServiceSecret = ServiceSecret;
            log = new Rpay_Log(UserId, "getOrder");
        }

        public IRestResponse RestResponse
        {
            get
            {
                return _RestResponse;
            }
        }

        public ResponseJson.SearchOrder Response
        {
            get
            {
                return _Response;
            }
        }

        /// <summary>
        /// Builds the smallest search possible (one record, page 1, start and end both set to now)
        /// only to learn whether the credentials are accepted.
        /// </summary>
        public static bool CheckLicenseKey(string UserId, string StoreId, string LicenseKey, string ServiceSecret)
        {
            LicenseKey = Library.Decrypt(LicenseKey, UserId, StoreId);
            RequestJson.SearchOrder SO = new RequestJson.SearchOrder();
            SO.dateType = 1;
            // "+0900" is literal text in the format string, not the offset of the machine's time
            // zone.
            SO.startDatetime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss+0900");
            SO.endDatetime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss+0900");

            RequestJson.SearchOrder.PaginationRequestModel_Class PRM = new RequestJson.SearchOrder.PaginationRequestModel_Class();

            PRM.requestRecordsAmount = 1;
            PRM.requestPage = 1;

            SO.PaginationRequestModel = PRM;

            var connect = new Connect();
            connect.CreateAuthKey(ServiceSecret, LicenseKey);
            var (_, Response) = connect.ToApi<RequestJson.SearchOrder, string>(ApiEndpoint.searchOrder, SO, new Rpay_Log(UserId, "CheckLicenseKey"));

            // The reply is read as raw text and its escaped line breaks are normalized first. \r\n
            // becomes \n, then every \n becomes \r\n, so text holding both forms ends with \r\n
            // throughout.
            var response1 = JsonConvert.DeserializeObject<ResponseJson.SearchOrder>(Response.Replace("\\r\\n", "\\n").Replace("\\n", "\\r\\n"));

            // Only this one error code yields false; a reply with no error or with any other error
            // code yields true.
            if(response1.Results != null)
            {
                if(response1.Results.errorCode == "ES01-01")
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The return value reflects HTTP success only, so true can still come with an API-level
        /// error in Response.Results.
        /// </summary>
        public bool execute(RequestJson.SearchOrder request)
        {
            var connect = new Connect();
            connect.CreateAuthKey(ServiceSecret, LicenseKey);
            var (response, result) = connect.ToApi<RequestJson.SearchOrder, ResponseJson.SearchOrder>(ApiEndpoint.searchOrder, request, log);
            _Response = result;
            _RestResponse = response;
            return response.IsSuccessful;
        }

        private ResponseJson.SearchOrder Request(RequestJson.SearchOrder request)
        {
            var connect = new Connect();
            connect.CreateAuthKey(ServiceSecret, LicenseKey);
            var (response, result) = connect.ToApi<RequestJson.SearchOrder, ResponseJson.SearchOrder>(ApiEndpoint.searchOrder, request, log);
            return result;
        }

        /// <summary>
        /// A non-null Results is treated as an API error; if the first page has one, false is
        /// returned at once with that page kept in Response.
        /// </summary>
        public bool execute2(RequestJson.SearchOrder request)
        {
            var result = Request(request);
            _Response = result;

            if(result.Results != null)
            {
                return false;
            }

            // Example: a first reply with totalPages 3, requested at 50 records per page, leads to
            // requests for pages 2 and 3 at 50 each, both appended to the first reply's lists. A
            // null orderNumberList stops after page 1.
            if(result.orderNumberList != null)
            {
                // i starts at 1 because the first page is already in hand, so requestPage runs
                // from 2 to totalPages, each page as large as the caller's first one.
                for(int i = 1; i < result.PaginationResponseModel.totalPages; i++)
                {
                    RequestJson.SearchOrder.PaginationRequestModel_Class PRM = new RequestJson.SearchOrder.PaginationRequestModel_Class();
                    PRM.requestRecordsAmount = request.PaginationRequestModel.requestRecordsAmount;
                    PRM.requestPage = i + 1;

                    // This changes the caller's request object, so after the call its
                    // PaginationRequestModel names the last page requested.
                    request.PaginationRequestModel = PRM;
                    var pageResult = Request(request);
                    if(pageResult.Results != null)
                    {
                        // The pages merged so far stay in Response and the failing page's error is
                        // attached, so the caller gets partial results together with the error.
                        _Response.Results = pageResult.Results;
                        return false;
                    }

                    _Response.MessageModelList.AddRange(pageResult.MessageModelList);
                    _Response.orderNumberList.AddRange(pageResult.orderNumberList);
                }
            }

            return true;
        }
    }
}
