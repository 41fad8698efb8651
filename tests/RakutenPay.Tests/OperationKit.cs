using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CsvHelper;
using Newtonsoft.Json.Linq;
using RakutenPayLib;

namespace RakutenPay.Tests
{
    /// <summary>
    /// What the order-operation tests share: the example run under Mono, input CSVs in Shift_JIS,
    /// the written CSVs read back, the store dictionaries built as the example builds them, and the
    /// stand-in's orders read back through the library's GetOrder.
    /// </summary>
    public static class OperationKit
    {
        public static string ExampleExe => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RakutenPayExample.exe");

        /// <returns>the exit code and what the example printed</returns>
        public static (int exitCode, string output) RunExample(string job)
        {
            var info = new ProcessStartInfo("mono", "\"" + ExampleExe + "\" " + job)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    throw new TimeoutException("the example did not finish: " + job);
                }
                return (process.ExitCode, output.Result);
            }
        }

        /// <summary>Writes an input CSV (Shift_JIS, as IF.IN reads it): a header line, then the rows.</summary>
        public static void WriteCsv(string dir, string file, params string[] lines)
        {
            File.WriteAllText(Path.Combine(dir, file), string.Join("\r\n", lines) + "\r\n", IF.IN.enc);
        }

        /// <summary>The rows of a written CSV (Shift_JIS); the header row it starts with is left out, a repeated one is not.</summary>
        public static List<string[]> ReadRows(string path)
        {
            var rows = new List<string[]>();
            using (var parser = new CsvParser(new StreamReader(path, IF.OUT.enc)))
            {
                string[] row;
                while ((row = parser.Read()) != null)
                    if (row[0] != "注文番号" || rows.Count > 0) rows.Add(row);
            }
            return rows;
        }

        /// <summary>Order number and message type of each row of a message CSV.</summary>
        public static string[] Messages(string dir, string file) =>
            ReadRows(Path.Combine(dir, file)).Select(r => r[0] + " " + r[1]).ToArray();

        /// <summary>The user's stores from the back-office server, as the example gets them.</summary>
        public static List<ServerConfig.JsonGetRpayUserInfoResult.RpayStore> Stores() =>
            ServerConfig.GetRpayUserInfo("user01").JsonResult.Stores;

        /// <summary>Decrypted licence keys per store, as the example passes them.</summary>
        public static Dictionary<string, string> Keys() => Stores().ToDictionary(s => s.StoreId, s => Library.Decrypt(s.LicenseKey, "user01", s.StoreId));

        public static Dictionary<string, string> Secrets() => Stores().ToDictionary(s => s.StoreId, s => s.ServiceSecret);

        public static Rpay_Log Log() => new Rpay_Log("user01", "test");

        /// <summary>The stand-in's current orders, fetched through GetOrder.getStatus per store.</summary>
        public static Dictionary<string, ResponseJson.getOrder.OrderModel_Class> Orders(params string[] numbers)
        {
            var stores = Stores();
            return numbers.GroupBy(n => n.Substring(0, 6)).SelectMany(g =>
            {
                var store = stores.First(s => s.StoreId == g.Key);
                var request = new RakutenPayLib.RequestJson.getOrder { orderNumberList = g.ToList() };
                return new GetOrder("user01", g.Key, store.LicenseKey, store.ServiceSecret, Log()).getStatus(request).OrderModelList;
            }).ToDictionary(o => o.orderNumber);
        }

        /// <summary>The shipped data with a change made to one of the user's stores.</summary>
        public static JObject DataWithStore(string storeId, string flag, bool value)
        {
            var data = StandInServer.ShippedData();
            data["users"][0]["Stores"].First(s => (string)s["StoreId"] == storeId)[flag] = value;
            return data;
        }

        /// <summary>Adds copies of the shop's first order under the numbers given, with the progress given.</summary>
        public static void AddOrders(JObject data, IEnumerable<string> numbers, int progress)
        {
            var orders = (JArray)data["orders"];
            var template = orders.First(o => ((string)o["orderNumber"]).StartsWith(numbers.First().Substring(0, 6)));
            foreach (var number in numbers)
            {
                var order = (JObject)template.DeepClone();
                order["orderNumber"] = number;
                order["orderProgress"] = progress;
                orders.Add(order);
            }
        }
    }
}
