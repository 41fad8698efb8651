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
        const string Item = @"{""itemDetailId"":""{0}"",""itemName"":""Item {0}"",""itemNumber"":""no-{0}"",""price"":""1000"",""units"":""1"",""selectedChoice"":""{1}"",""taxRate"":""0.1"",""SkuModelList"":[{2}]}";

        static string Order(params string[] items) => @"{""OrderModelList"":[{""orderNumber"":""123456-20261201-0000000001"",""orderProgress"":""100"",""orderDatetime"":""2026-12-01T10:00:00+0900"",
            ""SettlementModel"":{""settlementMethod"":""クレジットカード""},""DeliveryModel"":{""deliveryName"":""宅配便""},""PointModel"":{""usedPoint"":""0""},
            ""OrdererModel"":{""familyName"":""楽天"",""firstName"":""太郎""},
            ""TaxSummaryModelList"":[{""taxRate"":""0.1"",""reqPrice"":""2200""},{""taxRate"":""0.08"",""reqPrice"":""1080""},{""taxRate"":""0.10"",""reqPrice"":""9""}],
            ""CouponModelList"":[{""couponCode"":""S1"",""couponName"":""Shop A"",""couponCapitalCode"":""1""},{""couponCode"":""R1"",""couponName"":""Mall"",""couponCapitalCode"":""2""},{""couponCode"":""S2"",""couponName"":""Shop B"",""couponCapitalCode"":""1""}],
            ""PackageModelList"":[{""basketId"":""b1"",""SenderModel"":{""familyName"":""楽天""},""ShippingModelList"":[{""shippingDetailId"":""A"",""shippingDate"":""2026-12-02""},{""shippingDetailId"":""B"",""shippingDate"":""2026-12-03""}],
            ""ItemModelList"":[" + string.Join(",", items) + "]}]}]}";

        static List<Dictionary<string, string>> Export(params string[] items)
        {
            var dir = TestEnv.NewDataFolder();
            var converter = new JsonCsvConverter.GetOrder();
            converter.AddJson(JsonConvert.DeserializeObject<ResponseJson.getOrder>(Order(items)));
            Assert.Equal(items.Length, converter.ExportCsv());
            return TestEnv.ReadCsv(Path.Combine(dir, IF.OUT.GetOrder), Encoding.UTF8);
        }

        static string MakeItem(string id, string choice, string skus) => Item.Replace("{0}", id).Replace("{1}", choice).Replace("{2}", skus);

        [Fact]
        public void TwoItemsBecomeTwoRowsInTheDataFolder()
        {
            var rows = Export(MakeItem("1", "", ""), MakeItem("2", "", ""));
            Assert.Equal(new[] { "123456-20261201-0000000001", "123456-20261201-0000000001" }, rows.Select(r => r["注文番号"]));
            Assert.Equal(new[] { "no-1", "no-2" }, rows.Select(r => r["商品番号"]));
        }
    }
}
