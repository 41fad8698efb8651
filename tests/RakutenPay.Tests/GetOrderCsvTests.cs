/*
 * End-to-end tests that start StandInServer with the shipped data or a changed copy, run the built
 * GetOrderCsv.exe through GetOrderCsvProgram, and then check its exit code, whether the completion
 * box appeared, the order CSV and sub-status lists in a fresh data folder, the server's logs,
 * mails and stored fetch times, and the zip archives under log/GetOrder. Data builds the server's
 * data with a test's changes, using AutoOn and Store to edit the JSON. Paging tests put a
 * RecordingProxy on port 18081 to see, or fail, the API request bodies. Each test holds the
 * server, and any proxy, in a using block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using MimeKit;
using Newtonsoft.Json.Linq;
using RakutenPayLib;
using Xunit;

namespace RakutenPay.Tests
{
    public class GetOrderCsvTests
    {
        /// <summary>
        /// The fetch period passed as arguments, from 1 to 10 December, in the +0900 form the
        /// program is given.
        /// </summary>
        const string Start = "2026-12-01T00:00:00+0900", End = "2026-12-10T00:00:00+0900";

        /// <summary>The shipped data with a test's changes.</summary>
        static JObject Data(Action<JObject> change)
        {
            // change edits the JObject in place; the result goes to a StandInServer constructor.
            var data = StandInServer.ShippedData();
            change(data);
            return data;
        }

        /// <summary>
        /// Finds the store by id under the first user; First throws when the id is absent.
        /// </summary>
        static JObject Store(JObject data, string storeId) => (JObject)data["users"][0]["Stores"].First(s => (string)s["StoreId"] == storeId);

        /// <summary>Turns the paid Auto option on for the stores and gives the back-office a fetch start for user01's scheduled run.</summary>
        static Action<JObject> AutoOn(params string[] storeIds) => d =>
        {
            // Stores not listed keep their shipped Auto value.
            foreach (var id in storeIds) Store(d, id)["Auto"] = true;
            // The fetch start is stored for user01 under store id "auto", the key the
            // scheduled-run test reads back with GetRpayStoreDatetimeInfo.
            d["storeDatetimes"] = JArray.FromObject(new[] { new { UserId = "user01", StoreId = "auto", StartDatetime = "2026-12-01T00:00:00", LastDatetime = "2026-12-01T00:00:00" } });
        };

        /// <summary>
        /// One entry per CSV row, so an order with two item rows appears twice.
        /// </summary>
        static List<string> Numbers(string dir) => TestEnv.ReadCsv(Path.Combine(dir, IF.OUT.GetOrder), Encoding.UTF8).Select(r => r["注文番号"]).ToList();

        /// <summary>
        /// Message texts of the server's log entries of one Type, such as "error" or "log".
        /// </summary>
        static List<string> Messages(StandInServer server, string type) => server.Logs().Where(l => (string)l["Type"] == type).Select(l => (string)l["Message"]).ToList();

        /// <summary>
        /// Named by local date, so ArchiveName(0) is today's archive and ArchiveName(1)
        /// yesterday's.
        /// </summary>
        static string ArchiveName(int daysAgo) => DateTime.Now.AddDays(-daysAgo).ToString("yyyyMMdd") + "_archive.zip";

        [Fact]
        public void OneShopFetchWritesThatShopsOrdersInRangeAndStatus()
        {
            using (var server = new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                // Arguments: user, store, period start and end, and the order statuses to fetch as
                // a comma list.
                var (exitCode, messageBox) = GetOrderCsvProgram.Run("user01", "123456", Start, End, "100,300");

                Assert.Equal(0, exitCode);
                Assert.True(messageBox);
                // Orders 1, 2 and 5 of store 123456 match; order 1 has two item rows, giving four
                // rows.
                Assert.Equal(new[] { "123456-20261201-0000000001", "123456-20261201-0000000001", "123456-20261202-0000000002", "123456-20261208-0000000005" }, Numbers(dir));
                // The logged output count matches the four CSV rows.
                Assert.Contains("CSV出力[4]", File.ReadAllText(Path.Combine(server.OutDir, "logs.jsonl")));
                var subStatuses = TestEnv.ReadCsv(Path.Combine(dir, IF.OUT.SubStatusList, "123456.csv"), Encoding.UTF8);
                // The store's sub-status list, checked as status:id:name strings.
                Assert.Equal(new[] { "100:1001:在庫確認中", "300:1002:入金待ち", "300:1003:発送準備中" }, subStatuses.Select(r => r["ステータス"] + ":" + r["サブステータスID"] + ":" + r["サブステータス名"]));
                // The result is copied into log/GetOrder under a time stamp and added to today's archive.
                var logDir = Path.Combine(dir, "log", "GetOrder");
                // Single: exactly one time-stamped copy after one run.
                var copy = Directory.GetFiles(logDir, "*_" + IF.OUT.GetOrder).Single();
                Assert.Equal(File.ReadAllText(Path.Combine(dir, IF.OUT.GetOrder)), File.ReadAllText(copy));
                using (var zip = ZipFile.OpenRead(Path.Combine(logDir, ArchiveName(0))))
                {
                    // The archive holds only that copy, under the copy's own name.
                    Assert.Equal(new[] { Path.GetFileName(copy) }, zip.Entries.Select(e => e.Name));
                }
            }
        }

        // 1100 entries copied from order 2 on 2026-12-05. After orders 1 and 2, entries 997 and 998
        // close page 1 and open page 2 of 1000, and both carry the same order number.
        static JObject TwoPages() => Data(d =>
        {
            var orders = (JArray)d["orders"];
            var template = orders.First(o => (string)o["orderNumber"] == "123456-20261202-0000000002");
            for (int i = 0; i < 1100; i++)
            {
                var copy = (JObject)template.DeepClone();
                // i below 998 gives 1000+i and from 998 on 999+i, so i=997 and i=998 both give
                // ...0000001997; the 1100 copies carry 1099 distinct numbers, the last
                // ...0000002098.
                copy["orderNumber"] = "123456-20261205-" + (1000 + (i < 998 ? i : i - 1)).ToString("D10");
                copy["orderDatetime"] = "2026-12-05T00:00:00+0900";
                orders.Add(copy);
            }
        });

        [Fact]
        public void PagingFetchesEveryPageDropsNumbersRepeatedAcrossPagesAndAsksDetailsAtMost100AtATime()
        {
            // The server is given port 18081 and a RecordingProxy for that port records each
            // request body.
            using (var server = new StandInServer(TwoPages(), 18081))
            using (var proxy = new RecordingProxy(18081))
            {
                var dir = TestEnv.NewDataFolder();
                var (exitCode, messageBox) = GetOrderCsvProgram.Run("user01", "123456", Start, End, "100,300");

                Assert.Equal(0, exitCode);
                Assert.True(messageBox);
                // Two searches of 1000 records: orders 1 and 2, the 1100 copies and order 5 make
                // 1103 hits, which need page 2.
                Assert.Equal(new[] { "1:1000", "2:1000" }, proxy.Bodies("searchOrder/").Select(b => b["PaginationRequestModel"]["requestPage"] + ":" + b["PaginationRequestModel"]["requestRecordsAmount"]));
                var asked = proxy.Bodies("getOrder/").Select(b => b["orderNumberList"].Select(n => (string)n).ToList()).ToList();
                // Distinct numbers: orders 1, 2 and 5 plus 1099 copies make 1102, asked as eleven
                // lists of 100 and one of 2.
                Assert.Equal(Enumerable.Repeat(100, 11).Concat(new[] { 2 }), asked.Select(a => a.Count));
                var numbers = Numbers(dir);
                // Every number asked once, in search order; order 1 has two items, every other order one.
                Assert.Equal(numbers.Distinct(), asked.SelectMany(a => a));
                // 1102 orders, with order 1 on two rows, make 1103 rows; order 5 stays last.
                Assert.Equal(1103, numbers.Count);
                Assert.Equal("123456-20261208-0000000005", numbers.Last());
            }
        }

        [Fact]
        public void AFailedCallForALaterPageIsReportedWithoutACsv()
        {
            using (var server = new StandInServer(TwoPages(), 18081))
            using (var proxy = new RecordingProxy(18081) { Fail = body => (int?)body["PaginationRequestModel"]?["requestPage"] == 2 })
            {
                var dir = TestEnv.NewDataFolder();
                var (exitCode, messageBox) = GetOrderCsvProgram.Run("user01", "123456", Start, End, "100,300");

                Assert.Equal(0, exitCode);
                Assert.True(messageBox);
                // No error message starts with the exception marker, so the failure is not logged
                // as an exception.
                Assert.Empty(Messages(server, "error").Where(m => m.StartsWith("[例外発生]")));
                // No detail request at all, not even for page 1's numbers.
                Assert.Empty(proxy.Bodies("getOrder/"));
                Assert.False(File.Exists(Path.Combine(dir, IF.OUT.GetOrder)));
            }
        }

        [Fact]
        public void AllFetchesEveryShopIntoOneCsv()
        {
            using (var server = new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                // Store id "all" with status 300 only; both stores' orders land in the one CSV,
                // and each store gets its own sub-status list.
                var (exitCode, messageBox) = GetOrderCsvProgram.Run("user01", "all", Start, End, "300");

                Assert.Equal(0, exitCode);
                Assert.True(messageBox);
                Assert.Equal(new[] { "123456-20261202-0000000002", "234567-20261201-0000000001" }, Numbers(dir));
                Assert.True(File.Exists(Path.Combine(dir, IF.OUT.SubStatusList, "123456.csv")));
                Assert.True(File.Exists(Path.Combine(dir, IF.OUT.SubStatusList, "234567.csv")));
            }
        }

        [Fact]
        public void ScheduledRunFetchesAutoShopsFromTheServersStartMailsTheResultAndSendsTheLastFetchBack()
        {
            // Only store 123456 has Auto on; the server holds the fetch start 2026-12-01T00:00:00.
            using (var server = new StandInServer(Data(AutoOn("123456"))))
            {
                var dir = TestEnv.NewDataFolder(mail: "shop@example.com");
                // Empty period arguments: the start comes from the server.
                var (exitCode, messageBox) = GetOrderCsvProgram.Run("user01", "auto", "", "", "100,300");

                Assert.Equal(0, exitCode);
                // A scheduled run shows no completion box.
                Assert.False(messageBox);
                Assert.Contains("取得完了", Messages(server, "log"));
                // A window titled with the start time, in +0900 form, was seen during the run.
                Assert.Contains("2026-12-01T00:00:00+0900", GetOrderCsvProgram.Windows);
                Assert.Equal(new[] { "123456-20261201-0000000001", "123456-20261201-0000000001", "123456-20261202-0000000002", "123456-20261208-0000000005" }, Numbers(dir));
                // Exactly one mail was sent, saved by the server as a file.
                var mail = MimeMessage.Load(Directory.GetFiles(Path.Combine(server.OutDir, "mail")).Single());
                Assert.Equal("shop@example.com", mail.To.Mailboxes.Single().Address);
                // The subject ends with the row count.
                Assert.EndsWith("【4件】", mail.Subject);
                var lines = mail.TextBody.Replace("\r", "").Split('\n').ToList();
                Assert.Equal("4件", lines[lines.IndexOf("[取得件数]") + 1]);
                // The period line holds start and end joined by ～.
                var period = lines[lines.IndexOf("[対象期間]") + 1].Split('～');
                Assert.Equal("2026-12-01T00:00:00+0900", period[0]);
                // The end of the period (the time of the run) is sent back as the last fetch.
                var (_, times) = ServerConfig.GetRpayStoreDatetimeInfo("user01", "auto");
                Assert.Equal("OK", times.Status);
                // The last fetch stored on the server equals the period's end, and the next start
                // is set one minute before it.
                Assert.Equal(period[1], times.LastDatetime.ToString("yyyy-MM-ddTHH:mm:ss+0900"));
                Assert.Equal(times.LastDatetime.AddMinutes(-1), times.StartDatetime);
                // The mail account is read from the settings, not built into the program.
                var latin1 = Encoding.GetEncoding(28591);
                Assert.DoesNotContain(latin1.GetString(Encoding.Unicode.GetBytes("<SMTP_PASSWORD>")), latin1.GetString(File.ReadAllBytes(GetOrderCsvProgram.Exe)));
            }
        }

        [Fact]
        public void AutoUserTakesTheUserFromRpayConfigAndShopsAndStatusesFromAutoConfig()
        {
            using (var server = new StandInServer(Data(AutoOn("123456", "234567"))))
            {
                var dir = TestEnv.NewDataFolder();
                // auto.config narrows the run to 234567 and statuses 300 and 500, though both
                // stores have Auto on.
                TestEnv.WriteAutoConfig(new[] { "234567" }, new[] { "300", "500" });
                try
                {
                    // "auto" as user as well as store, with no period or statuses.
                    var (exitCode, _) = GetOrderCsvProgram.Run("auto", "auto", "", "", "");

                    Assert.Equal(0, exitCode);
                    // Order 3 of 234567 has two item rows.
                    Assert.Equal(new[] { "234567-20261201-0000000001", "234567-20261209-0000000003", "234567-20261209-0000000003" }, Numbers(dir));
                    // Every log entry names user01, the user read from the settings.
                    Assert.All(server.Logs(), l => Assert.Equal("user01", (string)l["UserId"]));
                }
                finally
                {
                    // Removed so that later tests run without it.
                    File.Delete(Path.Combine(TestEnv.SettingsFolder, "auto.config"));
                }
            }
        }

        /// <summary>
        /// Unknown store 999999 logs an exception of that type; a changed secret for 234567 logs
        /// that error code; a start on 9 December leaves no order of 123456 in the period and logs
        /// the no-data message.
        /// </summary>
        [Theory]
        [InlineData("999999", "2026-12-01T00:00:00+0900", false, "error", "[例外発生]System.ArgumentOutOfRangeException")]
        [InlineData("234567", "2026-12-01T00:00:00+0900", true, "error", "[ES01-01]")]
        [InlineData("123456", "2026-12-09T00:00:00+0900", false, "log", "取得データなし")]
        public void UnknownShopRefusedKeyAndNoOrderInRangeAreReportedWithoutACsv(string storeId, string start, bool wrongSecret, string type, string logged)
        {
            // Only the wrong-key case changes the data, and only that store's ServiceSecret.
            using (var server = new StandInServer(Data(d => { if (wrongSecret) Store(d, storeId)["ServiceSecret"] = "SP234567_wrong"; })))
            {
                var dir = TestEnv.NewDataFolder();
                var (exitCode, messageBox) = GetOrderCsvProgram.Run("user01", storeId, start, End, "100,300,500");

                Assert.Equal(0, exitCode);
                Assert.True(messageBox);
                Assert.Contains(Messages(server, type), m => m.StartsWith(logged));
                // No case writes a CSV.
                Assert.False(File.Exists(Path.Combine(dir, IF.OUT.GetOrder)));
            }
        }

        [Theory]
        // Five archives: the oldest is removed and the newest (a day old) takes the new outputs.
        [InlineData(new[] { 5, 4, 3, 2, 1 }, new[] { 4, 3, 2, 1 }, 1)]
        // The newest archive is over seven days old: today's archive is started.
        [InlineData(new[] { 8 }, new[] { 8, 0 }, 0)]
        public void ArchivesBeyondFourLoseTheOldestAndANewOneStartsAfterSevenDays(int[] ages, int[] left, int used)
        {
            using (var server = new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                var logDir = Path.Combine(dir, "log", "GetOrder");
                // Created first so that the old archives can be placed before the run.
                Directory.CreateDirectory(logDir);
                foreach (var age in ages)
                {
                    var path = Path.Combine(logDir, ArchiveName(age));
                    // One empty zip per age.
                    ZipFile.Open(path, ZipArchiveMode.Create).Dispose();
                    // Mono reports the earlier of a file's change and write times as its creation time.
                    File.SetLastWriteTime(path, DateTime.Now.AddDays(-age));
                }
                // The exit code is not checked; only the archives are.
                GetOrderCsvProgram.Run("user01", "123456", Start, End, "100");

                // Compared as sorted names: exactly the expected archives remain.
                Assert.Equal(left.Select(ArchiveName).OrderBy(n => n), Directory.GetFiles(logDir, "*archive.zip").Select(Path.GetFileName).OrderBy(n => n));
                using (var zip = ZipFile.OpenRead(Path.Combine(logDir, ArchiveName(used))))
                {
                    // Substring(17) drops each entry's 17-character time stamp, leaving "_" plus
                    // the output name; the archive used holds only this run's copy.
                    Assert.Equal(new[] { "_" + IF.OUT.GetOrder }, zip.Entries.Select(e => e.Name.Substring(17)));
                }
            }
        }
    }
}
