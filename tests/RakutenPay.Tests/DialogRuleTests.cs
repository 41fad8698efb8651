using System.IO;
using RakutenPayLib;
using Xunit;
using static RakutenPay.Tests.ExampleDomain;

namespace RakutenPay.Tests
{
    /// <summary>
    /// Rules the settings dialogs rest on: the licence key cipher between Config, the back-office
    /// and the order tools, and the settings files Config leaves for the other tools.
    /// </summary>
    public class DialogRuleTests
    {
        [Fact]
        public void KeyEncryptedForAStoreDecryptsOnlyWithThatUserAndStore()
        {
            var cipher = Library.Encrypt("SL123456_l1c3nseA0001", "user01", "123456");

            Assert.NotEqual("SL123456_l1c3nseA0001", cipher);
            Assert.Equal("SL123456_l1c3nseA0001", Library.Decrypt(cipher, "user01", "123456"));
            Assert.Equal(cipher, Library.Decrypt(cipher, "user01", "234567")); // the store id is the key: the cipher comes back as it is
            Assert.NotEqual("SL123456_l1c3nseA0001", Library.Decrypt(cipher, "user02", "123456")); // the user id is the IV: only the first block is spoilt
            Assert.Equal("", Library.Encrypt("", "user01", "123456")); // an empty key is saved empty
        }

        [Theory]
        [InlineData(" SL123456_typed\t", "SL123456_typed")] // a key held plain, e.g. as typed
        [InlineData("", "")]
        public void TextThatIsNoCipherComesBackTrimmed(string text, string expected) => Assert.Equal(expected, Library.Decrypt(text, "user01", "123456"));

        [Fact]
        public void SavedSettingsAreTrimmedAndTheWindowsFolderBecomesAFileUrl()
        {
            Run(Save);

            var config = LocalConfig.ConfigLoad();
            Assert.Equal(new[] { "user01", @"C:\Rpay\Data", "shop@example.jp" }, new[] { config.UserId, config.DataDirectory, config.MailAddress });
            Assert.Equal(new[] { "filewin:/C:/Rpay/Data", "shift_jis" }, File.ReadAllLines(Path.Combine(TestEnv.SettingsFolder, "DataDirectory.txt")));
        }

        /// <summary>A setting left empty (null) is saved as an empty line of DataDirectory.txt.</summary>
        [Fact]
        public void SettingsWithNoDataFolderOrEncodingAreSavedWhole()
        {
            Run(SaveEmpty);

            Assert.Equal(new[] { "filewin:/", "" }, File.ReadAllLines(Path.Combine(TestEnv.SettingsFolder, "DataDirectory.txt")));
        }

        static void SaveEmpty() => LocalConfig.ConfigSave(new LocalConfig.RpaySetting { UserId = "user01" });

        static void Save() => LocalConfig.ConfigSave(new LocalConfig.RpaySetting { UserId = " user01 ", DataDirectory = @" C:\Rpay\Data ", Encoding = "shift_jis", MailAddress = " shop@example.jp " });
    }
}
