/*
 * Three request bodies: SearchOrder asks for order numbers by date type, time window, progress
 * values and page; getOrder sends a list of order numbers; getPayment sends one order number.
 */
using System.Collections.Generic;

// Request bodies of the order API, serialised by Newtonsoft: property names are the JSON keys.
namespace RakutenPayLib.RequestJson
{
    public class SearchOrder
    {
        public int dateType { get; set; }
        public string startDatetime { get; set; }
        public string endDatetime { get; set; }
        public List<int> orderProgressList { get; set; }
        public PaginationRequestModel_Class PaginationRequestModel { get; set; }

        public class PaginationRequestModel_Class
        {
            public int requestRecordsAmount { get; set; }
            public int requestPage { get; set; }
        }
    }

    public class getOrder
    {
        /// <summary>
        /// Starts empty, so numbers can be added without creating the list first.
        /// </summary>
        public List<string> orderNumberList { get; set; } = new List<string>();
    }

    public class getPayment
    {
        public string orderNumber { get; set; }
    }
}
