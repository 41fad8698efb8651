using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using RakutenPayLib;
using Xunit;
using static RakutenPay.Tests.ExampleDomain;

namespace RakutenPay.Tests
{
    public class AutoSettingDialogTests
    {
        /// <summary>
        /// The export is expected to write this file into the data folder and put its full path on
        /// the clipboard.
        /// </summary>
        const string TaskFile = "[楽天ペイ][自動設定]注文取得.xml";

        /// <summary>
        /// Each case expects exit code 0 after a box with exactly this title has been shown and
        /// closed.
        /// </summary>
        [Theory]
        [InlineData("user01", "無効")] // no store has the paid Auto option (the shipped data): 自動実行は別途お申し込みが必要な機能です
        [InlineData("", "エラー")]      // rpay.config has no user id: 設定ファイルが読み込めませんでした
        public void RefusedWithItsMessageAndTheProgramEnds(string userId, string title)
        {
            using (new StandInServer())
            {
                var dir = TestEnv.NewDataFolder(userId);
                Assert.Equal((0, true), RunExample(title, "auto"));
                // The refused run must leave the fresh data folder without files.
                Assert.Empty(Directory.GetFiles(dir));
            }
        }

        [Fact]
        public void WritesTheTaskOpensTheSchedulerSavesTheMailAndTheStartTime()
        {
            var data = StandInServer.ShippedData();
            data["users"][0]["Stores"][1]["Auto"] = true; // this test's own data: the paid option bought for one store
            // This stored start time, 2026-12-01 09:00, is what the form is expected to show when
            // it loads.
            data["storeDatetimes"] = JArray.Parse(@"[{""UserId"": ""user01"", ""StoreId"": ""auto"", ""StartDatetime"": ""2026-12-01T09:00:00"", ""LastDatetime"": ""2026-12-01T09:00:00""}]");
            var report = Path.GetTempFileName();
            var path = Environment.GetEnvironmentVariable("PATH");
            var cwd = Environment.CurrentDirectory;
            // The ':' separator is the Unix PATH separator; putting the stub folder first makes it
            // found before anything else with the same name.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(StandInServer.RepoRoot, "stubs", "taskschd") + ":" + path);
            // GetTempFileName creates the report empty, so the poll further down can wait for its
            // length to grow.
            Environment.SetEnvironmentVariable("TASKSCHD_REPORT", report);
            try
            {
                using (new StandInServer(data))
                {
                    var dir = TestEnv.NewDataFolder(mail: "old@example.jp");

                    // Run executes the delegate and returns, by key, what it recorded with Put.
                    var seen = Run(ExportMailStartTime);

                    Assert.Equal(new object[] { "old@example.jp", new DateTime(2026, 12, 1, 9, 0, 0) }, seen["loaded"]);
                    var xml = File.ReadAllBytes(Path.Combine(dir, TaskFile));
                    // FF FE is the UTF-16 little-endian byte order mark, which is why the
                    // remaining bytes are decoded with Encoding.Unicode.
                    Assert.Equal(new byte[] { 0xFF, 0xFE }, xml.Take(2));
                    var exec = XDocument.Parse(Encoding.Unicode.GetString(xml, 2, xml.Length - 2)).Descendants().Single(e => e.Name.LocalName == "Exec");
                    Assert.Equal(Bin.TrimEnd('/') + @"\GetOrderCsv.exe", exec.Elements().First().Value);
                    // With list items 0 and 2 checked, the last argument is expected to be
                    // "100,300", after the user id, the store id and two empty arguments.
                    Assert.Equal(@"""user01"" ""auto"" """" """" ""100,300""", exec.Elements().Last().Value);
                    // The clipboard holds the path joined with a backslash, not with Path.Combine.
                    Assert.Equal(dir + @"\" + TaskFile, seen["clipboard"]);
                    // The stub may write its report after the click returns: polls up to 50 × 100
                    // ms, about 5 seconds.
                    for (var i = 0; i < 50 && new FileInfo(report).Length == 0; i++) Thread.Sleep(100);
                    // The report must hold exactly one line, the task file path handed to the
                    // stub.
                    Assert.Equal(new[] { Path.Combine(dir, TaskFile) }, File.ReadAllLines(report));
                    Assert.Equal("shop@example.jp", LocalConfig.ConfigLoad().MailAddress);
                    Assert.Equal(new[] { "完了" }, seen["titles"]);
                    // Item2 carries the stored record; 10:30 on 2026-12-05 joins the date picker's
                    // day with the time picker's hour and minute.
                    Assert.Equal(new DateTime(2026, 12, 5, 10, 30, 0), ServerConfig.GetRpayStoreDatetimeInfo("user01", "auto").Item2.StartDatetime);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("TASKSCHD_REPORT", null);
                Environment.CurrentDirectory = cwd;
            }
        }

        static void ExportMailStartTime()
        {
            using (var user = new ScreenUser())
            using (var form = new AutoSetting())
            {
                form.Show();
                var mail = Find<TextBox>(form, "txtNoticeMail");
                var date = Find<DateTimePicker>(form, "dtpStartDate");
                var time = Find<DateTimePicker>(form, "dtpStartTime");
                Put("loaded", new object[] { mail.Text, date.Value });
                var statuses = Find<CheckedListBox>(form, "checkedListBox1");
                statuses.SetItemChecked(0, true);
                statuses.SetItemChecked(2, true);
                // metroTile2 exports the task; the clipboard is read right after it.
                Find<Button>(form, "metroTile2").PerformClick();
                Put("clipboard", Clipboard.GetText());
                mail.Text = " shop@example.jp ";
                Find<Button>(form, "metroTile1").PerformClick();
                // tileModify is clicked before the pickers change and tileSave stores them.
                Find<Button>(form, "tileModify").PerformClick();
                date.Value = new DateTime(2026, 12, 5);
                time.Value = new DateTime(2026, 12, 5, 10, 30, 0);
                Find<Button>(form, "tileSave").PerformClick();
                Put("titles", user.Titles.ToArray());
            }
        }

        /// <summary>
        /// Starts the example under Mono as its user does and closes the message box titled title
        /// with Return (xdotool, on the tests' X display).
        /// </summary>
        /// <returns>the exit code, and whether that message box was shown</returns>
        static (int, bool) RunExample(string title, string job)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "RakutenPayExample.exe") + "\" " + job) { UseShellExecute = false, WorkingDirectory = Bin };
            // MONO_IOMAP=all makes Mono map Windows-style paths, with backslashes and any letter
            // case, onto the Unix file system.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            var shown = false;
            using (var process = Process.Start(info))
            {
                // Each round waits 300 ms for the exit; after 201 rounds without exit the process
                // is killed and the test fails with a timeout.
                for (var i = 0; !process.WaitForExit(300); i++)
                {
                    // Lists every named window and takes the first whose trimmed name equals the
                    // title exactly.
                    var box = Xdotool("search --name .").Split('\n').FirstOrDefault(w => w.Length > 0 && Xdotool("getwindowname " + w).Trim() == title);
                    if (box != null)
                    {
                        shown = true;
                        // Return closes the box; once set, shown stays true even if no later round
                        // finds a box.
                        Xdotool("key --window " + box + " Return");
                    }
                    if (i > 200)
                    {
                        process.Kill();
                        throw new TimeoutException("the example did not end");
                    }
                }
                return (process.ExitCode, shown);
            }
        }

        static string Xdotool(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                // Standard output is read to the end before waiting, so the caller gets the whole
                // list of window ids.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
