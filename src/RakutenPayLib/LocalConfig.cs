/*
 * Stores the application's settings and UI selections as XML files in the common application data
 * folder. Each loader goes through ConfigOpenCreate, which reads the file if it exists and
 * otherwise writes a default instance first, so a load always leaves a file behind. Each saver
 * goes through ConfigSave<T>, which overwrites the whole file. When the process runs as an
 * administrator, files it touches get an Allow rule for "everyone", so accounts without admin
 * rights can open them later. Saving the main settings also writes DataDirectory.txt and
 * InstallDirectory.txt, which hold paths in a "filewin:/" form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using System.Security.AccessControl;
using System.Security.Principal;

namespace RakutenPayLib
{
    public static class LocalConfig
    {
        #region アプリケーション構成情報

        /// <summary>
        /// Root of rpay.config: the public read-write properties are what XmlSerializer writes and
        /// reads.
        /// </summary>
        public class RpaySetting
        {
            public String UserId { get; set; }

            public String DataDirectory { get; set; }

            public String Encoding { get; set; }

            private String _MailAddress = null;

            public String MailAddress { get; set; }

            public Boolean TimeChecker { get; set; }

            /// <summary>
            /// True only when UserId and DataDirectory are both non-null and non-empty; a fresh
            /// default instance, as written on first load, returns false.
            /// </summary>
            public Boolean OK()
            {
                if (UserId != null && DataDirectory != null && UserId.Length > 0 && DataDirectory.Length > 0) return true;
                return false;
            }

        }

        /// <summary>
        /// Root of auto.config; a fresh instance leaves both lists null.
        /// </summary>
        public class AutoSetting
        {
            public List<String> StoreCollection { get; set; }

            public List<String> CheckedCollection { get; set; }
        }

        public class SelectedOrderProgress
        {
            public List<String> CheckedCollection { get; set; }
        }

        public class SelectedStore
        {
            public String StoreName { get; set; }
        }

        /// <summary>
        /// May return null, because the file created on first run comes from a default instance
        /// whose list was never set.
        /// </summary>
        public static List<String> LoadSelectedOrderProgress()
        {
            var filePath = Library.GetFileSystemPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\" + "selectedorderprogress.config";

            var lConfig = ConfigOpenCreate<SelectedOrderProgress>(filePath);
            if (lConfig != null)
            {
                return lConfig.CheckedCollection;
            }

            return null;

        }

        /// <summary>
        /// Stores each checked item's ToString() text, replacing any earlier contents of the file.
        /// </summary>
        public static void SaveSelectedOrderProgress(CheckedListBox.CheckedItemCollection collection)
        {
            var filePath = Library.GetFileSystemPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\" + "selectedorderprogress.config";
            List<String> checkedItem = new List<string>();
            for (int i = 0; i < collection.Count; i++) checkedItem.Add(collection[i].ToString());

            ConfigSave(new SelectedOrderProgress
            {
                CheckedCollection = checkedItem
            }, filePath);

        }

        /// <summary>
        /// FileShare.ReadWrite lets other handles read and write the file while this stream is
        /// open.
        /// </summary>
        private static FileStream OpenConfig(String path, FileMode mode)
        {
            return new FileStream(path, mode, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        public static String LoadSelectedStore()
        {

            var filePath = Library.GetFileSystemPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\" + "selectedstore.config";

            var lConfig = ConfigOpenCreate<SelectedStore>(filePath);
            if (lConfig != null)
            {
                return lConfig.StoreName;
            }

            return null;
        }
 

        public static void SaveSelectedStore(String StoreName)
        {
            var filePath = Library.GetFileSystemPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\" + "selectedstore.config";

            ConfigSave(new SelectedStore
            {
                StoreName = StoreName
            }, filePath);

        }


        /// <summary>
        /// FileMode.Create truncates an existing file, so the whole object is rewritten and nothing
        /// from the earlier file is kept.
        /// </summary>
        private static void ConfigSave<T>(T config, String FilePath)
        {
            
            var serializer = new XmlSerializer(typeof(T));
            var stream = OpenConfig(FilePath, FileMode.Create);
            serializer.Serialize(stream, config);
            stream.Close();
            if (IsAdministrator()) FullControl(FilePath);
        }

        private static Boolean IsAdministrator()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Adds an Allow FullControl rule for the "everyone" account to the file's ACL, so files
        /// created under an admin account stay writable for other users.
        /// </summary>
        private static void FullControl(String FilePath)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return; // file ACLs exist on Windows only
            var everyoneFullControl = new FileSystemAccessRule(new NTAccount("everyone"), FileSystemRights.FullControl, AccessControlType.Allow);
            var accessControl = File.GetAccessControl(FilePath);
            accessControl.AddAccessRule(everyoneFullControl);
            File.SetAccessControl(FilePath, accessControl);
        }

        /// <summary>
        /// Needs a parameterless constructor: if the file is missing, the default T is serialized
        /// to disk and then returned. If the file exists, the access rule is granted before
        /// reading, and errors from deserializing bad XML propagate to the caller.
        /// </summary>
        private static T ConfigOpenCreate<T>(String FilePath) where T : new()
        {
            var result = new T();

            if (File.Exists(FilePath))
            {
                if (IsAdministrator()) FullControl(FilePath);
                var serializer = new XmlSerializer(typeof(T));
                using (var stream = OpenConfig(FilePath, FileMode.Open))
                {
                    result = (T)serializer.Deserialize(stream);
                }
            }
            else 
            {
                var serializer = new XmlSerializer(typeof(T));
                var stream = OpenConfig(FilePath, FileMode.Create);
                serializer.Serialize(stream, result);
                stream.Close();
                if (IsAdministrator()) FullControl(FilePath);
            }

            return result;
        }

        /// <summary>
        /// Returns the stored settings, or a default instance whose OK() is false when rpay.config
        /// did not exist yet.
        /// </summary>
        public static RpaySetting ConfigLoad()
        {
            var filePath = Library.GetFileSystemPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\" + "rpay.config";
            return ConfigOpenCreate<RpaySetting>(filePath);
        }


        public static AutoSetting AutoConfigLoad()
        {
            var filePath = Library.GetFileSystemPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\" + "auto.config";
            return ConfigOpenCreate<AutoSetting>(filePath);
        }

        /// <summary>
        /// Writes auto.config in the same folder that AutoConfigLoad reads from.
        /// </summary>
        public static void AutoConfigSave(AutoSetting setting)
        {
            var filePath = Library.GetFileSystemPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\";

            // main_*.exe のパス
            var MainEXEPath = Assembly.GetEntryAssembly();
            var MainEXE = MainEXEPath.Location;
            var MainPath = MainEXE.Substring(0, MainEXE.LastIndexOf(Path.DirectorySeparatorChar));

            ConfigSave(setting,filePath + "auto.config");
        }


        /// <summary>
        /// Trims UserId, MailAddress and DataDirectory in place on the caller's object, then writes
        /// rpay.config and the two path text files. If run as admin, it also grants the access rule
        /// on the data directory itself.
        /// </summary>
        public static void ConfigSave(RpaySetting setting)
        {
            if (setting.DataDirectory != null)
            {
                setting.DataDirectory = setting.DataDirectory.Trim();
                if (IsAdministrator()) FullControl(setting.DataDirectory);
            }

            if (setting.MailAddress != null)
            {
                setting.MailAddress = setting.MailAddress.Trim();
            }
            if (setting.UserId != null)
            {
                setting.UserId = setting.UserId.Trim();
            }

            var filePath = Library.GetFileSystemPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\";

            // main_*.exe のパス
            var MainEXEPath = Assembly.GetEntryAssembly();
            var MainEXE = MainEXEPath.Location;
            // Keeps the part before the last separator, e.g. "C:\App\main_x.exe" becomes "C:\App".
            var MainPath = MainEXE.Substring(0, MainEXE.LastIndexOf(Path.DirectorySeparatorChar));

            ConfigSave(setting,filePath + "rpay.config");

            using (var sw = new System.IO.StreamWriter(filePath + @"DataDirectory.txt", false, System.Text.Encoding.UTF8))
            {
                // Doubled backslashes collapse first, then backslashes become slashes: "C:\\data"
                // gives "filewin:/C:/data". A null DataDirectory writes just "filewin:/".
                sw.WriteLine("filewin:/" + setting.DataDirectory?.Replace(@"\\", @"\").Replace('\\', '/'));
                // The encoding goes on the second line; a null value writes an empty line.
                sw.WriteLine(setting.Encoding);
            }
            if (IsAdministrator()) FullControl(filePath+"DataDirectory.txt");


            using (var sw2 = new System.IO.StreamWriter(filePath + @"InstallDirectory.txt", false, System.Text.Encoding.UTF8))
            {
                // For example, "C:\App" is written as "filewin:/C:/App".
                sw2.WriteLine("filewin:/" + MainPath.Replace('\\', '/'));
            }
            if (IsAdministrator()) FullControl(filePath+"InstallDirectory.txt");
        }

        #endregion
    }
}
