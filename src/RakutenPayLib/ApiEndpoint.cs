/*
 * Holds the base URLs of the RMS order API operations as public static strings, each ending in a
 * slash so an operation path can follow. A static constructor runs before any of these fields is
 * first read. It can rewrite the scheme-and-host prefix of all of them in one pass, so callers
 * only ever see the final URLs.
 */
namespace RakutenPayLib
{
    public class ApiEndpoint
    {
        public static string searchOrder = "https://api.rms.rakuten.co.jp/es/2.0/order/searchOrder/";
        public static string getOrder = "https://api.rms.rakuten.co.jp/es/2.0/order/getOrder/";
        public static string confirmOrder = "https://api.rms.rakuten.co.jp/es/2.0/order/confirmOrder/";
        public static string updateOrderShipping = "https://api.rms.rakuten.co.jp/es/2.0/order/updateOrderShipping/";
        public static string updateOrderDelivery = "https://api.rms.rakuten.co.jp/es/2.0/order/updateOrderDelivery/";
        public static string updateOrderOrderer = "https://api.rms.rakuten.co.jp/es/2.0/order/updateOrderOrderer/";
        public static string updateOrderRemarks = "https://api.rms.rakuten.co.jp/es/2.0/order/updateOrderRemarks/";
        public static string updateOrderSender = "https://api.rms.rakuten.co.jp/es/2.0/order/updateOrderSender/";
        public static string updateOrderMemo = "https://api.rms.rakuten.co.jp/es/2.0/order/updateOrderMemo/";
        public static string getPayment = "https://api.rms.rakuten.co.jp/es/2.0/order/getPayment/";
        public static string cancelOrder = "https://api.rms.rakuten.co.jp/es/2.0/order/cancelOrder/";
        public static string cancelOrderAfterShipping = "https://api.rms.rakuten.co.jp/es/2.0/order/cancelOrderAfterShipping/";
        public static string getSubStatusList = "https://api.rms.rakuten.co.jp/es/2.0/order/getSubStatusList/";

        /// <summary>
        /// The program's appSettings "OrderApiBase" (scheme and host) replaces the host above.
        /// </summary>
        static ApiEndpoint()
        {
            var orderApiBase = System.Configuration.ConfigurationManager.AppSettings["OrderApiBase"];
            // When the key is absent, the hard-coded URLs are kept unchanged.
            if (orderApiBase == null) return;
            // GetFields() with no flags returns every public field, so each public field added to
            // this class must be a static string or the cast below throws. The replacement value
            // should have no trailing slash, because the remaining path already starts with
            // "/es/2.0/order/...".
            foreach (var field in typeof(ApiEndpoint).GetFields())
                field.SetValue(null, ((string)field.GetValue(null)).Replace("https://api.rms.rakuten.co.jp", orderApiBase));
        }
    }
}
