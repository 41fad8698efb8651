using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using RakutenPayLib;
using Xunit;
using static RakutenPay.Tests.OperationKit;

namespace RakutenPay.Tests
{
    /// <summary>
    /// Job 16: the library's public calls that no caller in this project makes.
    /// </summary>
    public class PublicCallOperationTests
    {
        const string A1 = "123456-20261201-0000000001", A5 = "123456-20261208-0000000005";

        [Fact]
        public void SelectedStoreAndOrderProgressAreSavedAndLoadedBack()
        {
            // Deleting the saved store first is what makes the null assertion hold, since an
            // earlier run may have left a value behind.
            File.Delete(Path.Combine(TestEnv.SettingsFolder, "selectedstore.config"));
            Assert.Null(LocalConfig.LoadSelectedStore());
            LocalConfig.SaveSelectedStore("サンプル商店 本店");
            Assert.Equal("サンプル商店 本店", LocalConfig.LoadSelectedStore());

            using (var box = new CheckedListBox())
            {
                box.Items.AddRange(new object[] { "100", "300", "500" });
                box.SetItemChecked(0, true);
                box.SetItemChecked(2, true);
                // Only the checked entries are passed in, at indices 0 and 2, so "300" must not
                // come back.
                LocalConfig.SaveSelectedOrderProgress(box.CheckedItems);
            }
            Assert.Equal(new[] { "100", "500" }, LocalConfig.LoadSelectedOrderProgress());
        }

        /// <summary>AutoConfigSave reads the entry assembly, so it runs in a domain where the example was started.</summary>
        [Fact]
        public void AutoConfigIsSavedAndLoadedBack()
        {
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            var domain = AppDomain.CreateDomain("example", null, setup);
            try
            {
                // Running the example first makes it this domain's entry assembly, which
                // AutoConfigSave reads. The test also expects the example to exit with code 2.
                Assert.Equal(2, domain.ExecuteAssembly(ExampleExe, new string[0]));
                // The callback runs inside the other domain, so its result comes back only as a
                // string through SetData and GetData.
                domain.DoCallBack(SaveAndLoadAutoConfig);
                // The expected string is the saved stores and then the checked stores, split by
                // "|". It shows that both lists survive a save and load.
                Assert.Equal("123456,234567|234567", domain.GetData("auto"));
            }
            finally
            {
                // Unloading in finally frees the domain even when an assertion throws.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// This is static, so DoCallBack needs no object instance to carry into the other domain.
        /// </summary>
        static void SaveAndLoadAutoConfig()
        {
            LocalConfig.AutoConfigSave(new LocalConfig.AutoSetting { StoreCollection = new System.Collections.Generic.List<string> { "123456", "234567" }, CheckedCollection = new System.Collections.Generic.List<string> { "234567" } });
            var loaded = LocalConfig.AutoConfigLoad();
            AppDomain.CurrentDomain.SetData("auto", string.Join(",", loaded.StoreCollection) + "|" + string.Join(",", loaded.CheckedCollection));
        }

        [Fact]
        public void InstallVersionReachesTheBackOffice()
        {
            using (var server = new StandInServer())
            {
                ServerConfig.SetRpayUserInstallVersion("user01", "RakutenPayExample", "1.2.3");
                var line = File.ReadAllText(Path.Combine(server.OutDir, "versions.jsonl"));
                Assert.Contains("\"UserId\":\"user01\",\"Module\":\"RakutenPayExample\",\"Version\":\"1.2.3\"", line);
            }
        }

        [Fact]
        public void Execute2MergesEveryPageOfTheSearch()
        {
            var data = StandInServer.ShippedData();
            // The nine-digit padding keeps all 1005 added order numbers distinct. The assertions
            // expect 1006, so one shipped order also matches the search.
            AddOrders(data, Enumerable.Range(1, 1005).Select(i => "123456-20261201-1" + i.ToString("D9")), 100);
            using (new StandInServer(data))
            {
                var store = Stores().First(s => s.StoreId == "123456");
                var search = new SearchOrder("user01", "123456", store.LicenseKey, store.ServiceSecret);
                var request = new RakutenPayLib.RequestJson.SearchOrder
                {
                    dateType = 1, startDatetime = "2026-12-01T00:00:00+0900", endDatetime = "2026-12-01T23:59:59+0900", orderProgressList = new System.Collections.Generic.List<int> { 100 },
                    PaginationRequestModel = new RakutenPayLib.RequestJson.SearchOrder.PaginationRequestModel_Class { requestRecordsAmount = 500, requestPage = 1 },
                };

                // Later pages are as large as the caller's first one.
                Assert.True(search.execute2(request));
                // With 1006 orders at 500 a page, the result needs 3 pages: 500, 500 and 6.
                Assert.Equal(3, search.Response.PaginationResponseModel.totalPages);
                Assert.Equal(1006, search.Response.orderNumberList.Distinct().Count());
                // Distinct and total counts are both 1006, so every page was merged exactly once
                // and none twice.
                Assert.Equal(1006, search.Response.orderNumberList.Count);
            }
        }

        /// <summary>The stored (encrypted) key and a plain one (Decrypt's fallback) pass; only the stand-in's ES01-01 fails.</summary>
        [Theory]
        [InlineData("stored", true)]
        [InlineData("plain", true)]
        [InlineData("wrong", false)]
        public void CheckLicenseKeyFailsOnlyOnAWrongKey(string key, bool valid)
        {
            using (new StandInServer())
            {
                var store = Stores().First(s => s.StoreId == "123456");
                var licenseKey = key == "stored" ? store.LicenseKey : key == "plain" ? Keys()["123456"] : Library.Encrypt("SL123456_wrong", "user01", "123456");
                Assert.Equal(valid, SearchOrder.CheckLicenseKey("user01", "123456", licenseKey, store.ServiceSecret));
            }
        }

        [Fact]
        public void GetPaymentQueueSendsOneRequestPerCall()
        {
            using (new StandInServer())
            {
                var store = Stores().First(s => s.StoreId == "123456");
                var payment = new GetPayment("user01", "123456", store.LicenseKey, store.ServiceSecret);
                payment.AddRequest(new System.Collections.Generic.List<string> { A1, A5 });

                // Each executes call sends one queued request, so the first call answers only A1.
                Assert.True(payment.executes());
                Assert.Equal(new[] { A1 }, payment.Responses.Select(r => r.OrderModel.orderNumber));
                Assert.True(payment.executes());
                // After the second call Responses holds both orders, so responses build up across
                // calls.
                Assert.Equal(new[] { "P0000000001", "P0000000005" }, payment.Responses.Select(r => r.OrderModel.PaymentModelList.Single().orderPaymentNumber));
                // With the queue empty, executes returns false.
                Assert.False(payment.executes());
            }
        }

        [Fact]
        public void GetOrderExportCsvWritesTheQueuedOrdersToTheFileGiven()
        {
            using (new StandInServer())
            {
                var dir = TestEnv.NewDataFolder();
                var store = Stores().First(s => s.StoreId == "123456");
                var getOrder = new GetOrder("user01", "123456", store.LicenseKey, store.ServiceSecret, Log());
                getOrder.AddReqeust(new RakutenPayLib.RequestJson.getOrder { orderNumberList = { A1 } });
                getOrder.AddReqeust(new RakutenPayLib.RequestJson.getOrder { orderNumberList = { A5 } });

                Assert.True(getOrder.executes());
                getOrder.ExportCsv(Path.Combine(dir, "orders.csv"));
                // Giving ExportCsv a path means the default IF.OUT.GetOrder file is not written to
                // the data folder.
                Assert.False(File.Exists(Path.Combine(dir, IF.OUT.GetOrder)));
                // The CSV is read as UTF-8, matching the encoding that NewDataFolder writes by
                // default.
                var rows = TestEnv.ReadCsv(Path.Combine(dir, "orders.csv"), Encoding.UTF8);
                // A1 has two items, A5 one: one row per item.
                Assert.Equal(new[] { A1, A1, A5 }, rows.Select(r => r["注文番号"]));
            }
        }
    }
}
