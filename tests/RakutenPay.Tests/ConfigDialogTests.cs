using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RakutenPayLib;
using Xunit;
using static RakutenPay.Tests.ExampleDomain;

namespace RakutenPay.Tests
{
    public class ConfigDialogTests
    {
        /// <summary>
        /// Expected in a store tab's HTML panel when that store's key fails; a passing store shows
        /// an empty text.
        /// </summary>
        const string LicenseKeyError = "楽天API認証キーの認証に失敗しました。RMSで認証キーを確認し、入力し直して保存してください。";
        const string RenewedKey = "SL234567_r3n3wedB0003";

        [Fact]
        public void WrongKeyIsShownAndTheKeySavedInItsPlacePassesAtTheNextOpen()
        {
            var data = StandInServer.ShippedData();
            data["shops"][1]["licenseKey"] = RenewedKey; // the order API takes a renewed key; the back-office still holds the old one
            using (new StandInServer(data))
            {
                TestEnv.NewDataFolder();
                // A new folder under the temp path, to be chosen in the folder browser and checked
                // in the saved settings.
                var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rpaydata-" + Guid.NewGuid().ToString("N"))).FullName;

                // The folder and the key reach OpenFixSaveReopen as In[0] and In[1].
                var seen = Run(OpenFixSaveReopen, folder, RenewedKey);

                Assert.Equal(new[] { "サンプル商店 本店", "サンプル商店 雑貨館" }, seen["tabs"]);
                Assert.Equal(new[] { "", LicenseKeyError }, seen["errors"]);
                // The dialog is expected to open on the tab whose key failed.
                Assert.Equal(1, seen["selected"]);
                // Box titles over both openings, in order; the folder browser counts as one of
                // them.
                Assert.Equal(new[] { "認証キーエラー", "Browse For Folder", "確認", "完了" }, seen["titles"]);
                // The server copy is compared in the encrypted form built from the key, the user
                // id and the shop's number.
                Assert.Equal(Library.Encrypt(RenewedKey, "user01", "234567"), ServerConfig.GetRpayUserInfo("user01").JsonResult.Stores[1].LicenseKey);
                var config = LocalConfig.ConfigLoad();
                Assert.Equal(new[] { "user01", folder, "utf-8" }, new[] { config.UserId, config.DataDirectory, config.Encoding });
                // The folder is stored with the "filewin:/" prefix, followed by the encoding on a
                // second line.
                Assert.Equal(new[] { "filewin:/" + folder, "utf-8" }, File.ReadAllLines(Path.Combine(TestEnv.SettingsFolder, "DataDirectory.txt")));
                // The install directory is Bin with its trailing slash removed.
                Assert.Equal(new[] { "filewin:/" + Bin.TrimEnd('/') }, File.ReadAllLines(Path.Combine(TestEnv.SettingsFolder, "InstallDirectory.txt")));
                // Opened again, every key passes; reload puts back the key from the server over an unsaved edit.
                Assert.Equal(new[] { "", "" }, seen["errorsAgain"]);
                // The first key is the shipped one put back over the typo; the second is the
                // renewed key saved earlier.
                Assert.Equal(new[] { "SL123456_l1c3nseA0001", RenewedKey }, seen["keysReloaded"]);
            }
        }

        static void OpenFixSaveReopen()
        {
            var folder = (string)In[0];
            using (var user = new ScreenUser())
            {
                // The hook picks the folder only when the folder browser comes up; every other
                // form is left as it is.
                user.Before = form => { if (form.Text == "Browse For Folder") PickFolder(form, folder); };
                using (var form = new Config())
                {
                    form.Show();
                    var tabs = Find<TabControl>(form, "metroTabControl1");
                    Put("tabs", tabs.TabPages.Cast<TabPage>().Select(p => p.Text).ToArray());
                    Put("errors", Stores(form).Select(s => s.htmlPanel1.Text).ToArray());
                    Put("selected", tabs.SelectedIndex);
                    // The renewed key goes into the second store, the one that failed.
                    Stores(form)[1].txtLicenceKey.Text = (string)In[1];
                    // btnSansyo opens the folder browser, which the hook answers before btnHozon
                    // saves.
                    Find<Button>(form, "btnSansyo").PerformClick();
                    Find<Button>(form, "btnHozon").PerformClick();
                }
                using (var form = new Config())
                {
                    form.Show();
                    Put("errorsAgain", Stores(form).Select(s => s.htmlPanel1.Text).ToArray());
                    // An unsaved edit, to show that reload discards it.
                    Stores(form)[0].txtLicenceKey.Text = "SL123456_typo";
                    Find<Button>(form, "btnReload").PerformClick();
                    Put("keysReloaded", Stores(form).Select(s => s.txtLicenceKey.Text).ToArray());
                }
                Put("titles", user.Titles.ToArray());
            }
        }

        /// <summary>A save that fails (here DataDirectory.txt cannot be written) is shown to the user.</summary>
        [Fact]
        public void AFailedSaveIsReported()
        {
            using (new StandInServer())
            {
                TestEnv.NewDataFolder();
                var blocked = Path.Combine(TestEnv.SettingsFolder, "DataDirectory.txt");
                // The file is deleted first so a directory with the same name can take its place
                // and make the write fail.
                File.Delete(blocked);
                Directory.CreateDirectory(blocked);
                try
                {
                    // A confirmation box comes first, then the error from the failed write.
                    Assert.Equal(new[] { "確認", "エラー" }, Run(OpenAndSave)["titles"]);
                }
                finally
                {
                    // Removing the directory lets later tests write DataDirectory.txt again.
                    Directory.Delete(blocked);
                }
            }
        }

        static void OpenAndSave()
        {
            using (var user = new ScreenUser())
            using (var form = new Config())
            {
                form.Show();
                Find<Button>(form, "btnHozon").PerformClick();
                Put("titles", user.Titles.ToArray());
            }
        }

        /// <summary>
        /// The first control of each tab page is taken as that store's StoreConfig, in tab order.
        /// </summary>
        static StoreConfig[] Stores(Config form) => Find<TabControl>(form, "metroTabControl1").TabPages.Cast<TabPage>().Select(p => (StoreConfig)p.Controls[0]).ToArray();

        /// <summary>
        /// Opens the tree of Mono's folder browser down to path (Desktop, My Computer, the root, then
        /// each folder on the path) and selects it, as a user would.
        /// </summary>
        static void PickFolder(Form browser, string path)
        {
            var tree = browser.Controls.OfType<TreeView>().Single();
            var nodes = tree.Nodes;
            var at = "";
            foreach (var tag in new[] { "Desktop://", "MyComputer://", "/" }.Concat(path.Split('/').Skip(1).Select(name => at += "/" + name)))
            {
                // Only the children of the last selected node are searched; Single throws if a tag
                // is missing or appears twice.
                tree.SelectedNode = nodes.Cast<TreeNode>().Single(n => (string)n.Tag == tag);
                // Expanding fills the node's children, which the next tag is looked up in.
                tree.SelectedNode.Expand();
                nodes = tree.SelectedNode.Nodes;
            }
        }
    }
}
