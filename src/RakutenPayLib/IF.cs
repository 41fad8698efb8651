/*
 * File names and log sub-paths for the CSV files that order operations read and write, with
 * Shift_JIS as the encoding for both directions. IN names the input CSVs and OUT names result and
 * message CSVs plus log locations. On .NET Core or later, the code-pages encoding provider must be
 * registered before these classes are first touched, or the static Encoding fields fail to
 * initialize.
 */
using System.Text;

namespace RakutenPayLib
{
    public class IF
    {
        public class IN
        {
            /// <summary>
            /// Encoding applied when reading the input CSVs named below.
            /// </summary>
            public static Encoding enc = Encoding.GetEncoding("shift_jis");
            public static string ConfirmOrder = "ConfirmOrder.csv";
            public static string GetStatus = "GetStatus.csv";
            public static string UpdateOrderShipping = "UpdateOrderShipping.csv";
            public static string UpdateOrderSender_Order = "UpdateOrderSender_Order.csv";
            public static string UpdateOrderSender_Package = "UpdateOrderSender_Package.csv";
            public static string UpdateOrderSender_Coupon = "UpdateOrderSender_Coupon.csv";
            public static string CancelOrder = "CancelOrder.csv";
            public static string CancelOrderAfterShipping = "CancelOrderAfterShipping.csv";
        }

        public class OUT
        {
            public static Encoding enc = Encoding.GetEncoding("shift_jis");
            public static string ConfirmOrder = "";
            public static string ConfirmOrderMessage = "ConfirmOrderMessage.csv";
            /// <summary>
            /// Log entries begin with a backslash and carry no extension, so they are appended
            /// straight onto a directory path rather than joined as file names.
            /// </summary>
            public static string ConfirmOrderLog = @"\log\ConfirmOrder";
            public static string UpdateOrderShipping = "UpdateOrderShippingResult.csv";
            public static string UpdateOrderShippingMessage = "UpdateOrderShippingMessage.csv";
            public static string UpdateOrderShippingLog = @"\log\UpdateOrderShipping";
            public static string UpdateOrderSender_Order = "";
            public static string UpdateOrderSender_Package = "";
            public static string UpdateOrderSender_Coupon = "";
            public static string UpdateOrderSenderMessage = "UpdateOrderSenderMessage.csv";
            public static string UpdateOrderSenderLog = @"\log\UpdateOrderSender";
            public static string GetStatus = "GetStatusResult.csv";
            public static string GetStatusMessage = "GetStatusMessage.csv";
            public static string GetStatusLog = @"\log\GetStatus";
            public static string GetStatus2 = "GetStatus2Result.csv";
            public static string GetStatus2Message = "GetStatus2Message.csv";
            public static string GetStatus2Log = @"\log\GetStatus2";
            public static string GetOrder = "GetOrderResult.csv";
            public static string GetOrderMessage = "GetOrderMessage.csv";
            public static string GetOrderLog = @"\log\GetOrder";
            public static string CancelOrderMessage = "CancelOrderMessage.csv";
            public static string CancelOrderLog = @"\log\CancelOrder";
            public static string CancelOrderAfterShippingMessage = "CancelOrderAfterShippingMessage.csv";
            public static string CancelOrderAfterShippingLog = @"\log\CancelOrderAfterShipping";
            /// <summary>
            /// Unlike the other entries, this name has no .csv extension.
            /// </summary>
            public static string SubStatusList = "SubStatusList";
        }
    }
}
