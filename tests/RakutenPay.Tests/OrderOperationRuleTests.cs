/*
 * Drives the library's operation classes directly rather than through the example, each test
 * writing Shift_JIS input CSVs into a fresh data folder and reading the written CSVs back. Most
 * tests start a StandInServer, some with the shipped data altered by DataWithStore or AddOrders,
 * and dispose it at the end of a using block so every test sees its own orders. Each operation is
 * run in the same sequence: ImportCsv, then ConvertCsv where the sender needs it, then executes,
 * then the export. The tests cover cancel routing by progress, unknown store prefixes, the
 * PaidUpdate and AllPaymentMethod flags, and GetStatus batching with the request price.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using RakutenPayLib;
using Xunit;
using static RakutenPay.Tests.OperationKit;

namespace RakutenPay.Tests
{
    /// <summary>
    /// The rules the order operations rest on, through the library's classes against the stand-in:
    /// cancel routing by order status, rows of an unknown store, the paid PaidUpdate option, the
    /// payment-method filter and GetStatus batching by 100 with the request price.
    /// </summary>
    public class OrderOperationRuleTests
    {
        /// <summary>
        /// A1 and A2 come from the shipped data; the first six characters of an order number select
        /// the store, and 999999 matches none of the user's stores.
        /// </summary>
        const string A1 = "123456-20261201-0000000001", A2 = "123456-20261202-0000000002", Unknown = "999999-20261201-0000000001";

        /// <summary>
        /// The local configuration is loaded anew on every call.
        /// </summary>
        static LocalConfig.RpaySetting Config() => LocalConfig.ConfigLoad();

        /// <summary>
        /// Writes a GetStatus input with the header 注文番号 and one number per line, builds GetStatus
        /// with the stores keyed by StoreId, and returns the output rows without their header.
        /// </summary>
        static List<string[]> Status(string dir, params string[] numbers)
        {
            WriteCsv(dir, IF.IN.GetStatus, new[] { "注文番号" }.Concat(numbers).ToArray());
            var status = new GetStatus(Config(), Stores().ToDictionary(s => s.StoreId), Log());
            status.ImportCsv(); status.execute(); status.ExportCsv();
            return ReadRows(Path.Combine(dir, IF.OUT.GetStatus));
        }

        /// <summary>
        /// Each of the nine orders ...0001 to ...0009 gets progress (i + 1) × 100, so the first is
        /// 100 and the ninth 900, covering every step of the status range.
        /// </summary>
        [Fact]
        public void CancelTakesTheEndpointFromEachOrdersStatus()
        {
            var data = StandInServer.ShippedData();
            var numbers = Enumerable.Range(1, 9).Select(i => "123456-20261220-000000000" + i).ToArray();
            for (int i = 0; i < 9; i++) AddOrders(data, new[] { numbers[i] }, (i + 1) * 100);
            using (new StandInServer(data))
            {
                var dir = TestEnv.NewDataFolder();
                // Every row uses stock flag 1 and cancel reason 1, so only the progress differs
                // between orders.
                WriteCsv(dir, IF.IN.CancelOrder, new[] { "注文番号,在庫連動区分,キャンセル理由" }.Concat(numbers.Select(n => n + ",1,1")).ToArray());
                // ApiEndpoint.cancelOrder is passed for all rows, yet 500-800 are expected to
                // reach the after-shipping endpoint, so the choice is made per order from its
                // status.
                var cancel = new CancelOrder(Config(), Keys(), Secrets(), Log(), IF.IN.CancelOrder, IF.OUT.CancelOrderMessage, "CancelOrder", ApiEndpoint.cancelOrder);
                cancel.ImportCsv(); cancel.executes(); cancel.ExportMessageCsv();

                // 100-400 and 900 go to cancelOrder, 500-800 to cancelOrderAfterShipping (which
                // the stand-in refuses at 800); 900 is refused as already cancelled.
                var codes = ReadRows(Path.Combine(dir, IF.OUT.CancelOrderMessage)).ToDictionary(r => r[0], r => r[2].Replace("ORDER_EXT_API_", ""));
                Assert.Equal(new[] { "CANCEL_ORDER_INFO_101", "CANCEL_ORDER_INFO_101", "CANCEL_ORDER_INFO_101", "CANCEL_ORDER_INFO_101",
                    "CANCEL_ORDER_AFTER_SHIPPING_INFO_101", "CANCEL_ORDER_AFTER_SHIPPING_INFO_101", "CANCEL_ORDER_AFTER_SHIPPING_INFO_101",
                    "CANCEL_ORDER_AFTER_SHIPPING_ERROR_002", "CANCEL_ORDER_ERROR_002" }, numbers.Select(n => codes[n]));
                // The two ERROR codes (800 and 900) are what set isError.
                Assert.True(cancel.isError);
            }
        }

        /// <summary>
        /// Every status batch of 100 has its messages recorded (here: 100 order numbers the stand-in
        /// does not hold), and a refused key (ES01-01, no order list) gives each order an ERROR row.
        /// </summary>
        [Fact]
        public void CancelRecordsTheMessagesOfEveryStatusBatch()
        {
            // Replacing store 234567's ServiceSecret makes its key refused while store 123456
            // keeps working.
            var data = StandInServer.ShippedData();
            data["users"][0]["Stores"].First(s => (string)s["StoreId"] == "234567")["ServiceSecret"] = "SP234567_wrong";
            using (new StandInServer(data))
            {
                var dir = TestEnv.NewDataFolder();
                // D10 pads to ten digits, e.g. 1 becomes 0000000001; exactly 100 numbers fill one
                // batch for store 123456, none of them held by the server.
                var missing = Enumerable.Range(1, 100).Select(i => "123456-20261231-" + i.ToString("D10")).ToArray();
                const string B1 = "234567-20261201-0000000001";
                WriteCsv(dir, IF.IN.CancelOrder, new[] { "注文番号,在庫連動区分,キャンセル理由" }.Concat(missing.Concat(new[] { B1 }).Select(n => n + ",1,1")).ToArray());
                var cancel = new CancelOrder(Config(), Keys(), Secrets(), Log(), IF.IN.CancelOrder, IF.OUT.CancelOrderMessage, "CancelOrder", ApiEndpoint.cancelOrder);
                cancel.ImportCsv(); cancel.executes(); cancel.ExportMessageCsv();

                // Expected in input order: the 100 missing orders first, then B1 from the refused
                // store, each once as ERROR.
                Assert.Equal(missing.Select(n => n + " ERROR").Concat(new[] { B1 + " ERROR" }), Messages(dir, IF.OUT.CancelOrderMessage));
                Assert.True(cancel.isError);
            }
        }

        /// <summary>With the back-office down, its calls give the failed response to inspect instead of throwing.</summary>
        [Fact]
        public void RequestPriceWithTheBackOfficeDownIsAFailedResponse()
        {
            // No StandInServer is started in this test, so the back-office call fails and must
            // report IsSuccessful false with allowed false rather than throw.
            var (response, allowed) = ServerConfig.GetStatusRequestPrice("user01", "123456");

            Assert.False(response.IsSuccessful);
            Assert.False(allowed);
        }

        /// <summary>A row whose first six characters name no store of the user is logged and skipped; the other rows go on.</summary>
        [Theory]
        [InlineData("confirm")]
        [InlineData("cancel")]
        [InlineData("shipping")]
        [InlineData("sender")]
        [InlineData("status")]
        public void RowsOfAnUnknownStoreAreLoggedAndSkipped(string job)
        {
            // Each job lists the unknown-store row before a known one, so the check shows that
            // processing continues past it; shipping and sender use A2, the others A1.
            using (var server = new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                string messages;
                switch (job)
                {
                    case "confirm":
                        WriteCsv(dir, IF.IN.ConfirmOrder, "注文番号", Unknown, A1);
                        var confirm = new ConfirmOrder(Config(), Keys(), Secrets(), Log());
                        confirm.ImportCsv(); confirm.executes(); confirm.ExportMessageCsv();
                        messages = IF.OUT.ConfirmOrderMessage;
                        break;
                    case "cancel":
                        WriteCsv(dir, IF.IN.CancelOrder, "注文番号,在庫連動区分,キャンセル理由", Unknown + ",1,1", A1 + ",1,1");
                        var cancel = new CancelOrder(Config(), Keys(), Secrets(), Log(), IF.IN.CancelOrder, IF.OUT.CancelOrderMessage, "CancelOrder", ApiEndpoint.cancelOrder);
                        cancel.ImportCsv(); cancel.executes(); cancel.ExportMessageCsv();
                        messages = IF.OUT.CancelOrderMessage;
                        break;
                    case "shipping":
                        WriteCsv(dir, IF.IN.UpdateOrderShipping, "注文番号,送付先ID,発送明細ID,配送会社,お荷物伝票番号,発送日", Unknown + ",1,,1001,1,2026-12-04", A2 + ",2000002,,1001,1,2026-12-04");
                        var shipping = new UpdateOrderShipping(Config(), Keys(), Secrets(), Log());
                        shipping.ImportCsv(); shipping.executes(); shipping.ExportCsv();
                        messages = IF.OUT.UpdateOrderShippingMessage;
                        break;
                    case "sender":
                        WriteCsv(dir, IF.IN.UpdateOrderSender_Order, "注文番号,消費税再計算フラグ", Unknown + ",1", A2 + ",1");
                        var sender = new UpdateOrderSender(Config(), Keys(), Secrets(), Log());
                        sender.ImportCsv(); sender.ConvertCsv(); sender.executes(); sender.ExportMessageCsv();
                        messages = IF.OUT.UpdateOrderSenderMessage;
                        break;
                    default:
                        // The status job writes no message CSV here, so its check is that the only
                        // output row belongs to A1.
                        Assert.Equal(A1, Status(dir, Unknown, A1).Single()[0]);
                        messages = null;
                        break;
                }
                // Every message row becomes its order number plus INFO if any field is INFO, else
                // "?", so exactly one INFO row for the known order is required.
                if (messages != null)
                    Assert.Equal(new[] { (job == "confirm" || job == "cancel" ? A1 : A2) + " INFO" },
                        ReadRows(Path.Combine(dir, messages)).Select(r => r[0] + (r.Contains("INFO") ? " INFO" : " ?")));
                // The skipped store ID is expected in the StandInServer's logs.jsonl.
                Assert.Contains("該当する店舗IDが存在しません[999999]", File.ReadAllText(Path.Combine(server.OutDir, "logs.jsonl")));
            }
        }

        /// <summary>Price and units (sender) and the memo (memo) change only for a store with the paid PaidUpdate option.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PriceUnitsAndMemoChangeOnlyWithPaidUpdate(bool paidUpdate)
        {
            // Store 123456 gets PaidUpdate set to the case's value before the server starts.
            using (new StandInServer(DataWithStore("123456", "PaidUpdate", paidUpdate)))
            {
                var dir = TestEnv.NewDataFolder();
                // The item is read before any change so the unchanged case can compare against its
                // original price and units.
                var before = Orders(A2)[A2].PackageModelList[0].ItemModelList[0];
                WriteCsv(dir, IF.IN.UpdateOrderSender_Order, "注文番号,消費税再計算フラグ", A2 + ",1");
                // Asks for unit price 9999 and 3 units on item 3000003 of package 2000002.
                WriteCsv(dir, IF.IN.UpdateOrderSender_Package, "注文番号,送付先ID,商品明細ID,単価,個数", A2 + ",2000002,3000003,9999,3");
                var sender = new UpdateOrderSender(Config(), Keys(), Secrets(), Log());
                sender.ImportCsv(); sender.ConvertCsv(); sender.executes();
                // The package sheet is removed and the order sheet rewritten, so the memo run
                // reads only the memo and operator columns.
                File.Delete(Path.Combine(dir, IF.IN.UpdateOrderSender_Package));
                WriteCsv(dir, IF.IN.UpdateOrderSender_Order, "注文番号,ひとことメモ,担当者", A2 + ",有料メモ,鈴木");
                var memo = new UpdateOrderMemo(Config(), Keys(), Secrets(), Log());
                memo.ImportCsv(); memo.executes();

                // Neither run reports an error in either case, so without PaidUpdate the price,
                // units and memo are left as they were, not refused.
                Assert.False(sender.isError || memo.isError);
                var order = Orders(A2)[A2];
                var item = order.PackageModelList[0].ItemModelList[0];
                Assert.Equal(paidUpdate ? new[] { "9999", "3" } : new[] { before.price, before.units }, new[] { item.price, item.units });
                Assert.Equal(paidUpdate ? "有料メモ" : "", order.memo);
                // The operator is expected to change whether or not the store has PaidUpdate.
                Assert.Equal("鈴木", order.@operator);
            }
        }

        /// <summary>Orders paid by bank transfer or prepaid convenience store are left out unless the store has AllPaymentMethod.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PrepaidOrdersAreListedOnlyWithAllPaymentMethod(bool allPaymentMethod)
        {
            // A2 is paid by bank transfer, so it is listed only when the flag is on; A1 is listed
            // either way.
            using (new StandInServer(DataWithStore("123456", "AllPaymentMethod", allPaymentMethod)))
            {
                var rows = Status(TestEnv.NewDataFolder(), A1, A2);
                Assert.Equal(allPaymentMethod ? new[] { A1, A2 } : new[] { A1 }, rows.Select(r => r[0]));
            }
        }

        /// <summary>Every order of the CSV comes back once and in order across batches of 100; the request price only with the store's flag.</summary>
        [Theory]
        [InlineData(100, false)]
        [InlineData(101, true)]
        [InlineData(250, true)]
        public void StatusGoesInBatchesOf100WithTheRequestPriceOnlyWhenAllowed(int count, bool requestPrice)
        {
            // The RequestPrice flag is set on store 234567, whose orders are the only ones
            // requested here.
            var data = DataWithStore("234567", "RequestPrice", requestPrice);
            var numbers = Enumerable.Range(1, count).Select(i => "234567-20261215-" + i.ToString("D10")).ToArray();
            // Each number is a copy of the store's first order with progress 300.
            AddOrders(data, numbers, 300);
            using (new StandInServer(data))
            {
                var rows = Status(TestEnv.NewDataFolder(), numbers);
                // Order and count must survive the batching: 101 numbers go as 100 + 1, and 250 as
                // 100 + 100 + 50.
                Assert.Equal(numbers, rows.Select(r => r[0]));
                // The second-to-last column holds 3300 only with the flag on, and is empty
                // otherwise.
                Assert.All(rows, r => Assert.Equal(requestPrice ? "3300" : "", r[r.Length - 2]));
            }
        }
    }
}
