using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CsvHelper;
using System.IO;
using System.Xml.Serialization;
using RakutenPayLib;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RakutenPay.Tests
{
    /// <summary>
    /// Writes rpay.config into the shared settings folder with a fresh data folder, as the
    /// Config dialog would leave it.
    /// </summary>
    public static class TestEnv
    {
        public static string SettingsFolder => Library.GetFileSystemPath(Environment.SpecialFolder.CommonApplicationData);

        public static string NewDataFolder(string userId = "user01", string encoding = "utf-8", string mail = null)
        {
            var dir = Path.Combine(Path.GetTempPath(), "rpaytest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var setting = new LocalConfig.RpaySetting { UserId = userId, DataDirectory = dir, Encoding = encoding, MailAddress = mail };
            using (var stream = File.Create(Path.Combine(SettingsFolder, "rpay.config")))
            {
                new XmlSerializer(typeof(LocalConfig.RpaySetting)).Serialize(stream, setting);
            }
            return dir;
        }

        /// <summary>
        /// Writes auto.config beside rpay.config: the stores and the order statuses of the scheduled run.
        /// </summary>
        public static void WriteAutoConfig(string[] stores, string[] statuses)
        {
            using (var stream = File.Create(Path.Combine(SettingsFolder, "auto.config")))
            {
                new XmlSerializer(typeof(LocalConfig.AutoSetting)).Serialize(stream,
                    new LocalConfig.AutoSetting { StoreCollection = stores.ToList(), CheckedCollection = statuses.ToList() });
            }
        }

        /// <summary>
        /// Reads a CSV that the tools wrote: one dictionary per row, keyed by the header.
        /// </summary>
        public static List<Dictionary<string, string>> ReadCsv(string path, Encoding encoding)
        {
            var rows = new List<Dictionary<string, string>>();
            using (var csv = new CsvReader(new StreamReader(path, encoding)))
            {
                csv.Read();
                csv.ReadHeader();
                var header = csv.Context.HeaderRecord;
                while (csv.Read())
                {
                    rows.Add(header.ToDictionary(h => h, h => csv.GetField(h)));
                }
            }
            return rows;
        }
    }
}
