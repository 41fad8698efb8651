/*
 * Feeds getOrder responses built from JSON templates through JsonCsvConverter.GetOrder and reads
 * the UTF-8 export back as one dictionary per row, keyed by header. Order nests the given items,
 * tax summaries and coupons into a single order with one package and two shipments. ExportWith
 * checks that the converter reports one row per item before the CSV is read. The tests then check
 * item numbers, SKU and selected-choice columns, the tax-rate column sets and the split of coupons
 * into shop and marketplace columns.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using RakutenPayLib;
using Xunit;

namespace RakutenPay.Tests
{
    public class GetOrderExportTests
    {
        /// <summary>
        /// {0} is the item id, {1} the selected choice and {2} the body of the SKU list; MakeItem
        /// fills them by plain Replace rather than string.Format, so the JSON braces need no
        /// escaping.
        /// </summary>
        const string Item = @"{""itemDetailId"":""{0}"",""itemName"":""Item {0}"",""itemNumber"":""no-{0}"",""price"":""1000"",""units"":""1"",""selectedChoice"":""{1}"",""taxRate"":""0.1"",""SkuModelList"":[{2}]}";

        /// <summary>
        /// Default tax summaries for tests that do not examine tax columns; the 10% rate appears
        /// twice, once written "0.1" and once "0.10".
        /// </summary>
        const string Taxes = @"[{""taxRate"":""0.1"",""reqPrice"":""2200""},{""taxRate"":""0.08"",""reqPrice"":""1080""},{""taxRate"":""0.10"",""reqPrice"":""9""}]";

        /// <summary>
        /// Default coupons: capital code 1 marks S1 and S2, code 2 marks R1, which the coupon
        /// theory's first case expects as "S1/S2" and "R1".
        /// </summary>
        const string Coupons = @"[{""couponCode"":""S1"",""couponName"":""Shop A"",""couponCapitalCode"":""1""},{""couponCode"":""R1"",""couponName"":""Mall"",""couponCapitalCode"":""2""},{""couponCode"":""S2"",""couponName"":""Shop B"",""couponCapitalCode"":""1""}]";

        /// <summary>
        /// Taxes and coupons are spliced in raw, so passing the text "null" gives a JSON null list;
        /// items are comma-joined into the one package's ItemModelList.
        /// </summary>
        static string Order(string taxes, string coupons, string[] items) => @"{""OrderModelList"":[{""orderNumber"":""123456-20261201-0000000001"",""orderProgress"":""100"",""orderDatetime"":""2026-12-01T10:00:00+0900"",
            ""SettlementModel"":{""settlementMethod"":""クレジットカード""},""DeliveryModel"":{""deliveryName"":""宅配便""},""PointModel"":{""usedPoint"":""0""},
            ""OrdererModel"":{""familyName"":""楽天"",""firstName"":""太郎""},
            ""TaxSummaryModelList"":" + taxes + @",
            ""CouponModelList"":" + coupons + @",
            ""PackageModelList"":[{""basketId"":""b1"",""SenderModel"":{""familyName"":""楽天""},""ShippingModelList"":[{""shippingDetailId"":""A"",""shippingDate"":""2026-12-02""},{""shippingDetailId"":""B"",""shippingDate"":""2026-12-03""}],
            ""ItemModelList"":[" + string.Join(",", items) + "]}]}]}";

        static List<Dictionary<string, string>> Export(params string[] items) => ExportWith(Taxes, Coupons, items);

        /// <summary>
        /// Each call writes into a fresh folder from TestEnv.NewDataFolder and reads
        /// IF.OUT.GetOrder from it; ExportCsv must return exactly items.Length or the test fails
        /// before any row is read.
        /// </summary>
        static List<Dictionary<string, string>> ExportWith(string taxes, string coupons, params string[] items)
        {
            var dir = TestEnv.NewDataFolder();
            var converter = new JsonCsvConverter.GetOrder();
            converter.AddJson(JsonConvert.DeserializeObject<ResponseJson.getOrder>(Order(taxes, coupons, items)));
            Assert.Equal(items.Length, converter.ExportCsv());
            return TestEnv.ReadCsv(Path.Combine(dir, IF.OUT.GetOrder), Encoding.UTF8);
        }

        /// <summary>
        /// SKU arguments are written with single quotes, which become double quotes here; id and
        /// choice are inserted as given.
        /// </summary>
        static string MakeItem(string id, string choice, string skus) => Item.Replace("{0}", id).Replace("{1}", choice).Replace("{2}", skus.Replace('\'', '"'));

        [Fact]
        public void TwoItemsBecomeTwoRowsInTheDataFolder()
        {
            // Neither item has SKUs, so each item number comes straight from itemNumber ("no-1",
            // "no-2").
            var rows = Export(MakeItem("1", "", ""), MakeItem("2", "", ""));
            Assert.Equal(new[] { "123456-20261201-0000000001", "123456-20261201-0000000001" }, rows.Select(r => r["注文番号"]));
            Assert.Equal(new[] { "no-1", "no-2" }, rows.Select(r => r["商品番号"]));
            // The package's shipments are joined on every item row.
            Assert.All(rows, r => Assert.Equal("A\r\nB|2026-12-02\r\n2026-12-03", r["発送明細ID"] + "|" + r["発送日"]));
        }

        /// <summary>
        /// Example from the second case: merchantDefinedSkuId M1 replaces "no-1", and the SKU info
        /// "サイズ:L" is placed before the choice "色:赤", joined by CRLF; an empty merchantDefinedSkuId
        /// keeps "no-1".
        /// </summary>
        [Theory]
        // selected choice and SKUs → item number, selected-choice column, SKU columns
        [InlineData("色:赤", "", "no-1", "色:赤", "||")]
        [InlineData("色:赤", "{'variantId':'v1','merchantDefinedSkuId':'M1','skuInfo':'サイズ:L'}", "M1", "サイズ:L\r\n色:赤", "v1|M1|サイズ:L")]
        [InlineData("", "{'variantId':'v1','merchantDefinedSkuId':'','skuInfo':'サイズ:L'}", "no-1", "サイズ:L", "v1||サイズ:L")]
        [InlineData("", "{'variantId':'v1','merchantDefinedSkuId':'','skuInfo':''}", "no-1", "", "v1||")]
        // With several SKUs the last one stands.
        [InlineData("色:赤", "{'variantId':'v1','merchantDefinedSkuId':'M1','skuInfo':'サイズ:L'},{'variantId':'v2','merchantDefinedSkuId':'M2','skuInfo':'サイズ:XL'}", "M2", "サイズ:XL\r\n色:赤", "v2|M2|サイズ:XL")]
        public void SkuReplacesTheItemNumberAndGoesBeforeTheSelectedChoice(string choice, string skus, string number, string selected, string sku)
        {
            // Single also asserts that exactly one row was written for the one item.
            var row = Export(MakeItem("1", choice, skus)).Single();
            Assert.Equal(number, row["商品番号"]);
            Assert.Equal(selected, row["項目・選択肢"]);
            Assert.Equal(sku, row["SKU管理番号"] + "|" + row["システム連携用SKU番号"] + "|" + row["SKU情報"]);
        }

        /// <summary>
        /// Example: rates "0,0.1" fill the 10% set with 0.1, leave the 8% set blank and fill the 0%
        /// set with 0.
        /// </summary>
        [Theory]
        // the order's tax rates (as the API sends them, numbers) → the rate column of the 10%, 8% and 0% sets
        [InlineData("0.1,0.08,0", "0.1|0.08|0")]
        [InlineData("0,0.1", "0.1||0")]
        [InlineData("0.08", "|0.08|")]
        public void EachTaxRateFillsItsOwnColumnSet(string rates, string filled)
        {
            // Every summary carries its own figures: rate r gets r1 .. r6 for its six amounts.
            var taxes = "[" + string.Join(",", rates.Split(',').Select(r => "{\"taxRate\":" + r + string.Concat(
                new[] { "reqPrice", "reqPriceTax", "totalPrice", "paymentCharge", "couponPrice", "point" }.Select((k, i) => ",\"" + k + "\":\"" + r + (i + 1) + "\"")) + "}")) + "]";
            // Coupons are null here so only the tax columns vary.
            var row = ExportWith(taxes, "null", MakeItem("1", "", "")).Single();
            var columns = new[] { "税率", "請求金額", "請求額に対する税額", "合計金額", "決済手数料", "クーポン割引額", "利用ポイント数" };
            var sets = new[] { "10%", "8%", "0%" };
            Assert.Equal(filled, string.Join("|", sets.Select(s => row[s + "税率"])));
            // Pairs each set name with its expected rate, or with "" for a set no summary reached.
            foreach (var (set, rate) in sets.Zip(filled.Split('|'), (s, r) => (s, r)))
            {
                // For a filled set the rate column holds the rate and the six amounts its suffixed
                // figures, e.g. 0.08 expects 0.08, 0.081 … 0.086; a blank set expects all seven
                // columns empty.
                Assert.Equal(columns.Select((c, i) => rate == "" ? "" : i == 0 ? rate : rate + i), columns.Select(c => row[set + c]));
            }
        }

        /// <summary>
        /// The second case sends the capital codes as numbers, and both 2 and 3 land in the
        /// marketplace columns; a null coupon list leaves all four columns empty.
        /// </summary>
        [Theory]
        // capital code 1 is the shop's coupon, any other the marketplace's; codes are joined with "/", names with "/ "
        [InlineData(Coupons, "S1/S2|Shop A/ Shop B|R1|Mall")]
        [InlineData(@"[{""couponCode"":""R1"",""couponName"":""Mall"",""couponCapitalCode"":2},{""couponCode"":""M1"",""couponName"":""Maker"",""couponCapitalCode"":3}]", "||R1/M1|Mall/ Maker")]
        [InlineData("null", "|||")]
        public void CouponsAreSplitIntoShopAndMarketplaceColumns(string coupons, string columns)
        {
            var row = ExportWith(Taxes, coupons, MakeItem("1", "", "")).Single();
            Assert.Equal(columns, row["店舗発行クーポンコード"] + "|" + row["店舗発行クーポン名"] + "|" + row["楽天発行クーポンコード"] + "|" + row["楽天発行クーポン名"]);
        }
    }
}
