/*
 * Runs the example executable under Mono once per job name through RunExample, against a
 * StandInServer holding the shipped data, and checks three things: the isError line it prints, the
 * message CSV rows read back, and the orders the server then holds, fetched with Orders. Each test
 * writes its input CSV into a fresh data folder first, and most pair an order the operation
 * accepts with one it refuses, so most runs print "isError: True".
 */
using System.IO;
using System.Linq;
using RakutenPayLib;
using Xunit;
using static RakutenPay.Tests.OperationKit;

namespace RakutenPay.Tests
{
    /// <summary>
    /// One run of the example per order operation (jobs 7 to 15) against the stand-in with the
    /// shipped data: the input CSV read, the stand-in's orders changed, the message CSV written with
    /// one row per order message (ERROR for the orders the stand-in refuses).
    /// </summary>
    public class OrderOperationTests
    {
        // Shipped orders: A1 new (100), A2 awaiting shipment (300, bank transfer), A3 shipped (500),
        // A4 cancelled (900); B1 awaiting shipment (300), B2 new (100).
        const string A1 = "123456-20261201-0000000001", A2 = "123456-20261202-0000000002", A3 = "123456-20261204-0000000003", A4 = "123456-20261206-0000000004";
        /// <summary>
        /// B1 and B2 belong to store 234567; the first six characters select the store.
        /// </summary>
        const string B1 = "234567-20261201-0000000001", B2 = "234567-20261203-0000000002";

        /// <summary>
        /// A non-zero exit code fails the test with everything the example printed as the message.
        /// </summary>
        static string Run(string job)
        {
            var (exitCode, output) = RunExample(job);
            Assert.True(exitCode == 0, output);
            return output;
        }

        /// <summary>
        /// A1 and B2 are new and move to 300; A2 is already awaiting shipment and gets ERROR yet
        /// still reads 300, so all three end at 300.
        /// </summary>
        [Fact]
        public void ConfirmMovesNewOrdersOfBothStoresToAwaitingShipment()
        {
            using (new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                WriteCsv(dir, IF.IN.ConfirmOrder, "注文番号", A1, A2, B2);

                Assert.Contains("isError: True", Run("confirm"));
                Assert.Equal(new[] { A1 + " INFO", A2 + " ERROR", B2 + " INFO" }, Messages(dir, IF.OUT.ConfirmOrderMessage));
                Assert.All(Orders(A1, A2, B2).Values, o => Assert.Equal("300", o.orderProgress));
            }
        }

        /// <summary>
        /// A1 goes from new to cancelled (900); A4 is already cancelled and is refused.
        /// </summary>
        [Fact]
        public void CancelCancelsANewOrderAndRefusesACancelledOne()
        {
            using (new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                WriteCsv(dir, IF.IN.CancelOrder, "注文番号,在庫連動区分,キャンセル理由", A1 + ",1,1", A4 + ",1,1");

                Assert.Contains("isError: True", Run("cancel"));
                Assert.Equal(new[] { A1 + " INFO", A4 + " ERROR" }, Messages(dir, IF.OUT.CancelOrderMessage));
                Assert.Equal("900", Orders(A1)[A1].orderProgress);
            }
        }

        /// <summary>
        /// Its only row is accepted, so this run alone expects "isError: False".
        /// </summary>
        [Fact]
        public void CancelAfterShippingCancelsAShippedOrder()
        {
            using (new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                WriteCsv(dir, IF.IN.CancelOrderAfterShipping, "注文番号,在庫連動区分,キャンセル理由", A3 + ",1,1");

                Assert.Contains("isError: False", Run("cancelaftershipping"));
                Assert.Equal(new[] { A3 + " INFO" }, Messages(dir, IF.OUT.CancelOrderAfterShippingMessage));
                Assert.Equal("900", Orders(A3)[A3].orderProgress);
            }
        }

        /// <summary>
        /// A2, awaiting shipment, is accepted; A1 is still new and is refused.
        /// </summary>
        [Fact]
        public void ShippingReportsTheShipmentAndWritesTheResultCsv()
        {
            using (new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                WriteCsv(dir, IF.IN.UpdateOrderShipping, "注文番号,送付先ID,発送明細ID,配送会社,お荷物伝票番号,発送日",
                    A2 + ",2000002,,1001,111122223333,2026-12-04", A1 + ",2000001,,1001,444455556666,2026-12-04");

                Assert.Contains("isError: True", Run("shipping"));
                // Columns are order number, shipping detail ID and message type: A2 receives the
                // detail ID 100004, while A1's empty ID leaves a double space.
                Assert.Equal(new[] { A2 + " 100004" + " INFO", A1 + "  ERROR" },
                    ReadRows(Path.Combine(dir, IF.OUT.UpdateOrderShippingMessage)).Select(r => r[0] + " " + r[1] + " " + r[2]));
                // The result CSV holds only the accepted shipment, with the assigned detail ID
                // filling the column the input left empty.
                var result = ReadRows(Path.Combine(dir, IF.OUT.UpdateOrderShipping)).Single();
                Assert.Equal(new[] { A2, "2000002", "100004", "1001", "111122223333", "2026-12-04" }, result);
                var order = Orders(A2)[A2];
                // Reporting the shipment moves A2 to shipped (500) and stores the tracking number
                // on its single shipment.
                Assert.Equal("500", order.orderProgress);
                Assert.Equal("111122223333", order.PackageModelList[0].ShippingModelList.Single().shippingNumber);
            }
        }

        /// <summary>
        /// The order, package and coupon sheets are all read in one run; A3 is already shipped and
        /// is refused.
        /// </summary>
        [Fact]
        public void SenderAppliesTheOrderPackageAndCouponSheets()
        {
            using (new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                WriteCsv(dir, IF.IN.UpdateOrderSender_Order, "注文番号,消費税再計算フラグ", A2 + ",1", A3 + ",1");
                WriteCsv(dir, IF.IN.UpdateOrderSender_Package, "注文番号,送付先ID,商品明細ID,送付先姓,送付先郡市区", A2 + ",2000002,3000003,佐藤,大阪市北区");
                // The coupon row sets the discount price to 200 and leaves the use count and
                // target item empty.
                WriteCsv(dir, IF.IN.UpdateOrderSender_Coupon, "注文番号,クーポンコード,クーポン割引単価,クーポン利用数,クーポン対象の商品ID", A2 + ",SHOP-WINTER-300,200,,");

                Assert.Contains("isError: True", Run("sender"));
                Assert.Equal(new[] { A2 + " INFO", A3 + " ERROR" }, Messages(dir, IF.OUT.UpdateOrderSenderMessage));
                var order = Orders(A2)[A2];
                Assert.Equal("佐藤", order.PackageModelList[0].SenderModel.familyName);
                Assert.Equal("大阪市北区", order.PackageModelList[0].SenderModel.city);
                Assert.Equal("200", order.CouponModelList.Single().couponPrice);
            }
        }

        /// <summary>
        /// A2 is awaiting shipment and accepts the new delivery name; A3 is shipped and is refused.
        /// </summary>
        [Fact]
        public void DeliveryChangesTheDeliveryNameBeforeShipping()
        {
            using (new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                WriteCsv(dir, IF.IN.UpdateOrderSender_Order, "注文番号,配送方法", A2 + ",メール便", A3 + ",メール便");

                Assert.Contains("isError: True", Run("delivery"));
                Assert.Equal(new[] { A2 + " INFO", A3 + " ERROR" }, Messages(dir, IF.OUT.UpdateOrderSenderMessage));
                Assert.Equal("メール便", Orders(A2)[A2].DeliveryModel.deliveryName);
            }
        }

        /// <summary>
        /// A4 is cancelled and is refused.
        /// </summary>
        [Fact]
        public void MemoSetsSubStatusAndOperator()
        {
            using (new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                WriteCsv(dir, IF.IN.UpdateOrderSender_Order, "注文番号,サブステータスID,担当者", A2 + ",1003,鈴木", A4 + ",1003,鈴木");

                Assert.Contains("isError: True", Run("memo"));
                Assert.Equal(new[] { A2 + " INFO", A4 + " ERROR" }, Messages(dir, IF.OUT.UpdateOrderSenderMessage));
                var order = Orders(A2)[A2];
                // Only the sub-status ID is sent, yet its name is expected on the order as well.
                Assert.Equal(new[] { "1003", "発送準備中", "鈴木" }, new[] { order.subStatusId, order.subStatusName, order.@operator });
            }
        }

        /// <summary>
        /// A4 is cancelled and is refused.
        /// </summary>
        [Fact]
        public void OrdererChangesTheOrderersName()
        {
            using (new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                WriteCsv(dir, IF.IN.UpdateOrderSender_Order, "注文番号,注文者_姓,注文者_名", A2 + ",田中,一郎", A4 + ",田中,一郎");

                Assert.Contains("isError: True", Run("orderer"));
                Assert.Equal(new[] { A2 + " INFO", A4 + " ERROR" }, Messages(dir, IF.OUT.UpdateOrderSenderMessage));
                var orderer = Orders(A2)[A2].OrdererModel;
                // zipCode2 is not in the sheet and must keep its value.
                Assert.Equal(new[] { "田中", "一郎", "0001" }, new[] { orderer.familyName, orderer.firstName, orderer.zipCode2 });
            }
        }

        /// <summary>
        /// A4 is cancelled and is refused.
        /// </summary>
        [Fact]
        public void RemarksSetsGiftCheckAndComment()
        {
            using (new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                WriteCsv(dir, IF.IN.UpdateOrderSender_Order, "注文番号,ギフト配送,コメント", A2 + ",1,午前中に", A4 + ",1,午前中に");

                Assert.Contains("isError: True", Run("remarks"));
                Assert.Equal(new[] { A2 + " INFO", A4 + " ERROR" }, Messages(dir, IF.OUT.UpdateOrderSenderMessage));
                var order = Orders(A2)[A2];
                Assert.Equal(new[] { "1", "午前中に" }, new[] { order.giftCheckFlag, order.remarks });
            }
        }

        /// <summary>
        /// Each store gets one held order and one missing order, so both stores have a row and an
        /// ERROR.
        /// </summary>
        [Fact]
        public void StatusWritesPaymentRowsAndAnErrorForAMissingOrder()
        {
            using (new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                const string missing = "123456-20261231-0000000099", missingB = "234567-20261231-0000000099";
                WriteCsv(dir, IF.IN.GetStatus, "注文番号", A1, missing, B2, missingB);

                Assert.Contains("isError: True", Run("status"));
                // Store 123456 asks getPayment (one row per payment); store 234567 skips it.
                Assert.Equal(new[] { A1 + " 100 P0000000001", B2 + " 100 " },
                    ReadRows(Path.Combine(dir, IF.OUT.GetStatus)).Select(r => r[0] + " " + r[1] + " " + r[3]));
                // Each missing order gets one ERROR row, one per store, in input order.
                Assert.Equal(new[] { missing + " ERROR", missingB + " ERROR" }, Messages(dir, IF.OUT.GetStatusMessage));
            }
        }
    }
}
