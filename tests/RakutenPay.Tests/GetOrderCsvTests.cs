using System.IO;
using System.Linq;
using System.Text;
using RakutenPayLib;
using Xunit;

namespace RakutenPay.Tests
{
    public class GetOrderCsvTests
    {
        [Fact]
        public void OneShopFetchWritesThatShopsOrdersInRangeAndStatus()
        {
            using (var server = new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                var (exitCode, messageBox) = GetOrderCsvProgram.Run("user01", "123456", "2026-12-01T00:00:00+0900", "2026-12-10T00:00:00+0900", "100,300");

                Assert.Equal(0, exitCode);
                Assert.True(messageBox);
                var rows = TestEnv.ReadCsv(Path.Combine(dir, IF.OUT.GetOrder), Encoding.UTF8);
                Assert.Equal(new[] { "123456-20261201-0000000001", "123456-20261201-0000000001", "123456-20261202-0000000002", "123456-20261208-0000000005" },
                    rows.Select(r => r["注文番号"]));
                Assert.Contains("CSV出力[4]", File.ReadAllText(Path.Combine(server.OutDir, "logs.jsonl")));
            }
        }
    }
}
