/*
 * Feeds small CSV texts through the Csv.In class maps into the CsvJsonConverter operation classes
 * and checks what getAllStoreRequests returns, either by reading the request dictionaries directly
 * or by comparing the whole Newtonsoft JSON text. Each test builds a fresh converter, passes every
 * parsed row to AddRow, and only then asks for the requests, so grouping and splitting work over
 * all the rows added. Expected JSON strings are compared exactly, so property order, left-out
 * keys, empty strings and nulls in the converters' output all count.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CsvHelper;
using CsvHelper.Configuration;
using Newtonsoft.Json;
using RakutenPayLib;
using Xunit;

namespace RakutenPay.Tests
{
    /// <summary>
    /// Input CSV rows, read through the Csv.In maps as the operations read them, turned into the
    /// order API requests by CsvJsonConverter: grouped per store by the order number's first six
    /// characters, in the JSON the API receives.
    /// </summary>
    public class CsvJsonConverterOperationTests
    {
        /// <summary>
        /// Parses the given lines as one CSV text whose first line is the header, with TMap as the
        /// only registered map; with header validation and missing-field handling switched off, map
        /// columns absent from the header do not throw, which is what lets a test give just the
        /// columns it cares about.
        /// </summary>
        static List<T> Rows<T, TMap>(params string[] lines) where TMap : ClassMap<T>
        {
            using (var csv = new CsvReader(new StringReader(string.Join("\r\n", lines))))
            {
                csv.Configuration.HeaderValidated = null;
                csv.Configuration.MissingFieldFound = null;
                csv.Configuration.RegisterClassMap<TMap>();
                // GetRecords reads lazily, so ToList has to run before the using block disposes
                // the reader.
                return csv.GetRecords<T>().ToList();
            }
        }

        /// <summary>
        /// Default serializer settings write null members as null, so a null in an expected text
        /// means the converter kept the key with no value.
        /// </summary>
        static string Json(object requests) => JsonConvert.SerializeObject(requests);

        [Fact]
        public void ConfirmPutsAtMost100OrderNumbersInEachRequestOfAStore()
        {
            var converter = new CsvJsonConverter.ConfirmOrder();
            // 101 numbers for store 123456, from ...0000000001 to ...0000000101.
            var numbers = Enumerable.Range(1, 101).Select(i => "123456-20261201-" + i.ToString("D10")).ToList();
            // One number of another store is put in the middle, so the split per store has to hold
            // across interleaved rows.
            numbers.Insert(50, "234567-20261201-0000000001");
            // The header line holds the order number column alone.
            foreach (var row in Rows<Csv.In.ConfirmOrderCsv, Csv.In.ConfirmOrderMap>(new[] { "注文番号" }.Concat(numbers).ToArray()))
                converter.AddRow(row);

            // Store id mapped to the orderNumberList of each of its requests, in request order.
            var requests = converter.getAllStoreRequests().ToDictionary(p => p.Key, p => p.Value.Select(r => (List<string>)r["orderNumberList"]).ToList());
            // 101 numbers of one store give one full request of 100 and one of 1.
            Assert.Equal(new[] { 100, 1 }, requests["123456"].Select(l => l.Count));
            // Flattened back, the requests keep that store's numbers in input order, with none of
            // the other store's.
            Assert.Equal(numbers.Where(n => n.StartsWith("123456")), requests["123456"].SelectMany(l => l));
            Assert.Equal(new[] { "234567-20261201-0000000001" }, requests["234567"].Single());
        }

        /// <summary>One request per row; a column left out of the file is left out of the request, an empty cell is sent empty.</summary>
        [Theory]
        [InlineData("cancel", "注文番号,在庫連動区分", "123456-1,",
            @"{""123456"":[{""orderNumber"":""123456-1"",""inventoryRestoreType"":""""}],""234567"":[{""orderNumber"":""234567-2"",""inventoryRestoreType"":""1""}]}")]
        [InlineData("delivery", "注文番号,配送方法", "123456-1,メール便",
            @"{""123456"":[{""orderNumber"":""123456-1"",""deliveryName"":""メール便""}],""234567"":[{""orderNumber"":""234567-2"",""deliveryName"":""1""}]}")]
        [InlineData("memo", "注文番号,サブステータスID,ひとことメモ", "123456-1,1003,メモ",
            @"{""123456"":[{""orderNumber"":""123456-1"",""subStatusId"":""1003"",""memo"":""メモ""}],""234567"":[{""orderNumber"":""234567-2"",""subStatusId"":""1"",""memo"":""1""}]}")]
        [InlineData("orderer", "注文番号,減額変更理由,注文者_姓", "123456-1,2,田中",
            @"{""123456"":[{""orderNumber"":""123456-1"",""reductionReason"":""2"",""OrdererModel"":{""familyName"":""田中""}}],""234567"":[{""orderNumber"":""234567-2"",""reductionReason"":""1"",""OrdererModel"":{""familyName"":""1""}}]}")]
        [InlineData("orderer", "注文番号", "123456-1",
            @"{""123456"":[{""orderNumber"":""123456-1"",""OrdererModel"":{}}],""234567"":[{""orderNumber"":""234567-2"",""OrdererModel"":{}}]}")]
        [InlineData("remarks", "注文番号,コメント", "123456-1,午前中に",
            @"{""123456"":[{""orderNumber"":""123456-1"",""remarks"":""午前中に""}],""234567"":[{""orderNumber"":""234567-2"",""remarks"":""1""}]}")]
        public void OneOrderPerRequestCarriesOnlyTheColumnsGiven(string operation, string header, string row, string expected)
        {
            // A second row of the other store, with 1 in every column after the order number.
            var other = "234567-2" + string.Concat(header.Split(',').Skip(1).Select(_ => ",1"));
            // Header, a row of store 123456, a row of store 234567.
            var lines = new[] { header, row, other };
            object requests;
            // Each converter returns its own type, hence the object variable; the default branch
            // handles the remarks case.
            switch (operation)
            {
                case "cancel":
                    var cancel = new CsvJsonConverter.CancelOrder();
                    Rows<Csv.In.CancelOrderCsv, Csv.In.CancelOrderCsvMap>(lines).ForEach(cancel.AddRow);
                    requests = cancel.getAllStoreRequests();
                    break;
                case "delivery":
                    var delivery = new CsvJsonConverter.UpdateOrderDelivery();
                    Rows<Csv.In.UpdateOrderDeliveryCsv, Csv.In.UpdateOrderDeliveryMap>(lines).ForEach(delivery.AddRow);
                    requests = delivery.getAllStoreRequests();
                    break;
                case "memo":
                    var memo = new CsvJsonConverter.UpdateOrderMemo();
                    Rows<Csv.In.UpdateOrderMemoCsv, Csv.In.UpdateOrderMemoMap>(lines).ForEach(memo.AddRow);
                    requests = memo.getAllStoreRequests();
                    break;
                case "orderer":
                    var orderer = new CsvJsonConverter.UpdateOrderOrderer();
                    Rows<Csv.In.UpdateOrderOrdererCsv, Csv.In.UpdateOrderOrdererMap>(lines).ForEach(orderer.AddRow);
                    requests = orderer.getAllStoreRequests();
                    break;
                default:
                    var remarks = new CsvJsonConverter.UpdateOrderRemarks();
                    Rows<Csv.In.UpdateOrderRemarksCsv, Csv.In.UpdateOrderRemarksMap>(lines).ForEach(remarks.AddRow);
                    requests = remarks.getAllStoreRequests();
                    break;
            }
            // For example, the cancel case sends its empty cell as "", and the orderer case with
            // only the order number column still gives an empty OrdererModel object.
            Assert.Equal(expected, Json(requests));
        }

        [Fact]
        public void ShippingNestsRowsByOrderThenBasket()
        {
            var converter = new CsvJsonConverter.UpdateOrderShipping();
            Rows<Csv.In.UpdateOrderShippingCsv, Csv.In.UpdateOrderShippingMap>(
                "注文番号,送付先ID,発送明細ID,配送会社,お荷物伝票番号,発送日",
                "123456-1,b1,,1001,n1,2026-12-04",
                "123456-2,b3,7,1002,n3,2026-12-05",
                "123456-1,b2,,1001,n2,2026-12-04",
                "123456-1,b1,5,1003,n4,2026-12-06").ForEach(converter.AddRow);

            // Rows are grouped by order number, then by basket id, each level in order of first
            // appearance: 123456-1 comes before 123456-2 though the latter's row is second, b1
            // before b2, and b1's fourth-row shipping follows its first-row one. Every shipping
            // entry carries all five keys; the empty detail-id cell and the delete-flag column the
            // header lacks both come out null, unlike the empty cell sent as "" in the cancel
            // case.
            Assert.Equal(@"{""123456"":[" +
                @"{""orderNumber"":""123456-1"",""BasketidModelList"":[" +
                    @"{""basketId"":""b1"",""ShippingModelList"":[" +
                        @"{""deliveryCompany"":""1001"",""shippingDate"":""2026-12-04"",""shippingDeleteFlag"":null,""shippingDetailId"":null,""shippingNumber"":""n1""}," +
                        @"{""deliveryCompany"":""1003"",""shippingDate"":""2026-12-06"",""shippingDeleteFlag"":null,""shippingDetailId"":""5"",""shippingNumber"":""n4""}]}," +
                    @"{""basketId"":""b2"",""ShippingModelList"":[" +
                        @"{""deliveryCompany"":""1001"",""shippingDate"":""2026-12-04"",""shippingDeleteFlag"":null,""shippingDetailId"":null,""shippingNumber"":""n2""}]}]}," +
                @"{""orderNumber"":""123456-2"",""BasketidModelList"":[" +
                    @"{""basketId"":""b3"",""ShippingModelList"":[" +
                        @"{""deliveryCompany"":""1002"",""shippingDate"":""2026-12-05"",""shippingDeleteFlag"":null,""shippingDetailId"":""7"",""shippingNumber"":""n3""}]}]}]}",
                Json(converter.getAllStoreRequests()));
        }

        /// <summary>
        /// Packages and coupons join the order entry of their order number (items of one basket in
        /// one package, the SKU only with a variant id); those of an order with no order row are dropped.
        /// </summary>
        [Fact]
        public void SenderJoinsPackagesAndCouponsToTheirOrder()
        {
            // Three kinds of rows, each parsed with its own map and handed to AddRow as one list:
            // order rows, then package rows, then coupon rows.
            var converter = new CsvJsonConverter.UpdateOrderSender();
            // Only the second wrapping name is filled; the empty first wrapping title gives no
            // WrappingModel1 in the output.
            converter.AddRow(Rows<Csv.In.UpdateOrderSender_OrderCsv, Csv.In.UpdateOrderSender_OrderMap>(
                "注文番号,消費税再計算フラグ,ラッピングタイトル1,ラッピング名2", "123456-1,1,,包装"));
            // The third row belongs to 123456-9, which has no order row, so it shows up nowhere in
            // the output.
            converter.AddRow(Rows<Csv.In.UpdateOrderSender_PackageCsv, Csv.In.UpdateOrderSender_PackageMap>(
                "注文番号,送付先ID,送料,送付先姓,商品明細ID,単価,項目・選択肢,SKU管理番号,SKU情報",
                "123456-1,b1,600,佐藤,i1,100,,,",
                "123456-1,b1,700,鈴木,i2,200,赤,v2,色:赤",
                "123456-9,b9,600,佐藤,i9,100,,,"));
            // Coupon C9 is likewise dropped with 123456-9; C2 has an empty use count.
            converter.AddRow(Rows<Csv.In.UpdateOrderSender_CouponCsv, Csv.In.UpdateOrderSender_CouponMap>(
                "注文番号,クーポンコード,クーポン割引単価,クーポン利用数,クーポン対象の商品ID",
                "123456-1,C1,100,1,",
                "123456-9,C9,100,1,",
                "123456-1,C2,50,,"));

            // Both items of basket b1 share one package whose postage and sender come from the
            // first row (600, 佐藤), not the second (700, 鈴木). The empty choice cell is kept as "",
            // whereas the empty SKU cells give no SkuModelList and the empty coupon count no
            // couponUnit key.
            Assert.Equal(@"{""123456"":[{""orderNumber"":""123456-1"",""taxRecalcFlag"":""1"",""WrappingModel2"":{""name"":""包装""}," +
                @"""PackageModelList"":[{""basketId"":""b1"",""postagePrice"":""600"",""SenderModel"":{""familyName"":""佐藤""},""ItemModelList"":[" +
                    @"{""itemDetailId"":""i1"",""price"":""100"",""selectedChoice"":""""}," +
                    @"{""itemDetailId"":""i2"",""price"":""200"",""selectedChoice"":""赤"",""SkuModelList"":[{""variantId"":""v2"",""skuInfo"":""色:赤""}]}]}]," +
                @"""CouponModelList"":[{""couponCode"":""C1"",""couponPrice"":""100"",""couponUnit"":""1""},{""couponCode"":""C2"",""couponPrice"":""50""}]}]}",
                Json(converter.getAllStoreRequests()));
        }
    }
}
