/*
 * Static helpers shared across the library: text clean-up, a WMI machine description,
 * per-application folders, a wait that keeps the UI responsive, sequence chunking, wrappers for
 * API calls, conditional writers for request dictionaries, AES text encryption to Base64, and log
 * archiving with a time limit. The execute overloads each create a new Connect, set its auth key
 * and then call ToApi. The AddCsvValue and AddValue methods fill the kind of Dictionary<string,
 * object> that execute takes as requestJson. Encrypt and Decrypt turn the iv and key strings into
 * bytes in the same way, so a value decrypts only with the same pair of strings.
 */
using RestSharp;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices;

namespace RakutenPayLib
{
    public static class Library
    {
        //VTを改行に変換
        public static string ConvertVT(String value)
        {
            // Null passes through unchanged; each vertical tab (char 11) becomes CRLF.
            if (value != null)
            {
                return value.Replace(((char)11).ToString(), "\r\n");
            }
            return value;
        }

        //Unicode文字をShift-JIS文字に変換
        public static string ConvertUnicodeCharToShiftJis(String value)
        {
            //ハイフン
            return value.Replace("−", "－")  //0x2212
                        .Replace("‒", "－")  //0x2012
                        .Replace("–", "－")　//0x2013
                        .Replace("—", "－")　//0x2014
                        .Replace("−", "－")  //0x2212
                        .Replace("〜", "～");  //0x301C
        }

        //使用できなければ"WMI not found"
        public static String CreateMachineInfo()
        {
            // Only the last OS instance is kept, because each loop pass overwrites retStr; the
            // text ends with "||". With no instances, the result is "".
            String retStr = "";
            try
            {
                //マシン情報作成
                System.Management.ManagementClass wmi_os = new System.Management.ManagementClass("Win32_OperatingSystem");
                foreach (ManagementObject os in wmi_os.GetInstances())
                {
                    retStr = "Name[" + os["Name"]?.ToString() + "]Version[" + os["Version"]?.ToString() + "]Build[" + os["BuildNumber"]?.ToString() + "]Locale[" + os["Locale"]?.ToString() + "]Serial[" + os["SerialNumber"]?.ToString() + "]InstallDate[" + os["InstallDate"]?.ToString() + "]LastBootUp[" + os["LastBootUpTime"]?.ToString() + "]" + "||";
                }
            }
            catch (Exception)
            {
                // Any exception, whether WMI is unavailable or a query fails, gives this fixed
                // text instead of throwing.
                return "WMI not found";
            }
            return retStr;
        }

        //フォルダーのフォルダーパスを構成
        public static String GetFileSystemPath(Environment.SpecialFolder folder)
        {
            // Builds <special folder>\<CompanyName>\<ProductName> from the Application properties,
            // which come from the entry assembly's attributes.
            string basePath = String.Format("{0}\\{1}\\{2}", Environment.GetFolderPath(folder), Application.CompanyName, Application.ProductName);

            // The lock stops two threads in this process from running the check and the create at
            // the same moment.
            lock (typeof(Application))
            {
                if (!Directory.Exists(basePath))
                    Directory.CreateDirectory(basePath);
            }

            return basePath;
        }

        /// <summary>
        /// メッセージを処理しながら指定秒数待機。
        /// </summary>
        /// <param name="idleTime"></param>
        public static void Idle(int idleTime)
        {
            // Blocks the calling thread for idleTime seconds, pumping window messages once a
            // second; zero or a negative value returns at once.
            for (int iCnt = 0; iCnt < idleTime; iCnt++)
            {
                Thread.Sleep(1000);
                Application.DoEvents();
            }
        }


        /// <summary>
        /// Enumerable<T>をchunksize個ずつの配列に分割する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="chunksize"></param>
        /// <returns></returns>
        public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> source, Int32 chunksize)
        {
            // Runs lazily, and each chunk is a deferred Take over a growing chain of Skip calls,
            // so the source is enumerated again for each chunk. Five items in chunks of 2 give
            // [0,1], [2,3] and [4]. chunksize must be positive: with 0, Any() stays true and empty
            // chunks are yielded without end.
            while (source.Any())
            {
                yield return source.Take(chunksize);
                source = source.Skip(chunksize);
            }
        }

        /// <summary>
        /// requestJsonを送信してAPIを実行する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="requestJson"></param>
        /// <param name="LicenseKey"></param>
        /// <param name="ServiceSecret"></param>
        /// <returns>ResponseJson</returns>
        public static T execute<T>(string EndPoint, Dictionary<string, object> requestJson, string LicenseKey, string ServiceSecret, Rpay_Log log)
        {
            Connect conn = new Connect();
            // The secret comes first and the license key second, the reverse of execute's
            // parameter order.
            conn.CreateAuthKey(ServiceSecret,LicenseKey);
            (IRestResponse response, T ReturnObject) = conn.ToApi<Dictionary<string, object>, T>(EndPoint, requestJson, log);
            // The raw response is thrown away; callers get only the object that ToApi
            // deserialized.
            return ReturnObject;
        }

        //レスポンスのJSON文字列もworkに返す
        public static T execute<T>(string EndPoint, Dictionary<string, object> requestJson, string LicenseKey, string ServiceSecret, ref string work, Rpay_Log log)
        {
            Connect conn = new Connect();
            conn.CreateAuthKey(ServiceSecret, LicenseKey);
            (IRestResponse response, string json) = conn.ToApi<Dictionary<string, object>, string>(EndPoint, requestJson, log);
            // The raw JSON is returned through work before it is parsed, so the caller still gets
            // it if deserialization throws.
            work = json;
            return JsonConvert.DeserializeObject<T>(json);
        }


        /// <summary>
        /// 書き込み値指定されていないなら書き込まない。
        /// </summary>
        /// <param name="key">ディクショナリーのキー</param>
        /// <param name="value"></param>
        public static void AddCsvValue(string key, List<Dictionary<string, object>> value, ref Dictionary<string, object> dic)
        {
            // An empty list leaves the dictionary unchanged, including any value already stored
            // under key; a null list throws.
            if (value.Count > 0)
            {
                dic[key] = value;
            }
        }

        /// <summary>
        /// 書き込み値指定されていないなら書き込まない。
        /// </summary>
        /// <param name="key">ディクショナリーのキー</param>
        /// <param name="value"></param>
        public static void AddCsvValue(string key, Dictionary<string, object> value, ref Dictionary<string, object> dic)
        {
            if (value.Count > 0)
            {
                dic[key] = value;
            }
        }

        /// <summary>
        /// 書き込み値指定されていないなら書き込まない。
        /// </summary>
        /// <param name="key">ディクショナリーのキー</param>
        /// <param name="value"></param>
        public static void AddCsvValue(string key, string value, ref Dictionary<string, object> dic)
        {
            // Skips only null and ""; whitespace-only text is still written.
            if (value != null && value != "")
            {
                dic[key] = value;
            }
        }

        /// <summary>
        /// 必ず書き込む
        /// </summary>
        /// <param name="key">ディクショナリーのキー</param>
        /// <param name="value"></param>
        public static void AddValue(string key, string value, ref Dictionary<string, object> dic)
        {
            // Always writes, and replaces any existing value, even with null.
            dic[key] = value;
        }

        /// <summary>
        /// 値書き込みがあれば書く
        /// </summary>
        /// <param name="value">書き込み値</param>
        /// <param name="target">書き込み先</param>
        public static void SetValue(string value, ref string target)
        {
            // Leaves target as it was when value is null or empty.
            if (value != null && value.Length > 0)
            {
                target = value;
            }
        }

        /// <summary>
        /// 渡されてきた文字列が長さ0 or null ならtrue
        /// </summary>
        /// <param name="value">調べる文字列</param>
        /// <returns></returns>
        public static bool NullOrBlank(string value)
        {
            // Whitespace-only text such as " " counts as not blank.
            if (value == null) return true;
            if (value.Length == 0) return true;
            return false;
        }

        /// <summary>
        /// フォルダの存在チェック（無ければ作成）
        /// </summary>
        /// <param name="path"></param>
        public static void DirectoryCheck(string path)
        {
            if (!Directory.Exists(@path))
            {
                Directory.CreateDirectory(@path);
            }
        }

        //暗号化
        public static string Encrypt(string text, string iv, string key)
        {
            // Empty text is returned as it is, not encrypted; null text throws.
            if (text.Length > 0)
            {
                using (var rijndael = new RijndaelManaged())
                {
                    var ivAscii = System.Text.Encoding.ASCII.GetBytes(iv);
                    var keyAscii = System.Text.Encoding.ASCII.GetBytes(key);
                    // The ASCII bytes become hex digits, padded with '0' and cut to 16 characters.
                    // "abc" gives "616263" and then "6162630000000000". Since each character
                    // yields two hex digits, only the first 8 characters of iv or key have any
                    // effect.
                    iv = BitConverter.ToString(ivAscii).Replace("-", string.Empty).PadRight(16, '0').Substring(0, 16);
                    key = BitConverter.ToString(keyAscii).Replace("-", string.Empty).PadRight(16, '0').Substring(0, 16);

                    rijndael.BlockSize = 128;
                    rijndael.KeySize = 128;
                    rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
                    rijndael.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    // The 16 hex characters, encoded as UTF-8, give exactly 16 bytes, which is the
                    // 128-bit IV and key size set above.
                    rijndael.IV = System.Text.Encoding.UTF8.GetBytes(iv);
                    rijndael.Key = System.Text.Encoding.UTF8.GetBytes(key);

                    var encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);

                    using (var msEncrypt = new MemoryStream())
                    {
                        using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            // StreamWriter writes UTF-8. Disposing it closes the CryptoStream,
                            // which writes the final padded block, so the ciphertext must be read
                            // after this block ends.
                            using (var swEncrypt = new StreamWriter(csEncrypt))
                            {
                                swEncrypt.Write(text);
                            }
                            // ToArray still works on the MemoryStream after the CryptoStream has
                            // closed it.
                            var encrypted = msEncrypt.ToArray();
                            return Convert.ToBase64String(encrypted);
                        }
                    }
                }
            }
            else
            {
                return text;
            }
        }

        //復号化
        //Keyとivをはじめとした各項目は暗号化と一致させる必要があります
        public static string Decrypt(string cipher, string iv, string key)
        {
            try
            {
                if (cipher.Length > 0)
                {
                    using (var rijndael = new RijndaelManaged())
                    {
                        var ivAscii = System.Text.Encoding.ASCII.GetBytes(iv);
                        var keyAscii = System.Text.Encoding.ASCII.GetBytes(key);
                        // Turns iv and key into bytes the same way Encrypt does, which decryption
                        // needs.
                        iv = BitConverter.ToString(ivAscii).Replace("-", string.Empty).PadRight(16, '0').Substring(0, 16);
                        key = BitConverter.ToString(keyAscii).Replace("-", string.Empty).PadRight(16, '0').Substring(0, 16);

                        rijndael.BlockSize = 128;
                        rijndael.KeySize = 128;
                        rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
                        rijndael.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                        rijndael.IV = System.Text.Encoding.UTF8.GetBytes(iv);
                        rijndael.Key = System.Text.Encoding.UTF8.GetBytes(key);

                        var decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);

                        var retStr = string.Empty;
                        using (var msDecrypt = new MemoryStream(System.Convert.FromBase64String(cipher)))
                        {
                            using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                            {
                                using (var srDecrypt = new StreamReader(csDecrypt))
                                {
                                    // Reads only up to the first line break, so plaintext that
                                    // contains a newline comes back cut at that point.
                                    retStr = srDecrypt.ReadLine();
                                }
                            }
                        }
                        // The result is trimmed, so leading and trailing whitespace of the
                        // plaintext is lost.
                        return retStr.Trim();
                    }
                }
                else
                {
                    return cipher.Trim();
                }
            }
            catch (Exception)
            {
                // Any failure, such as bad Base64, a wrong key or bad padding, returns the input
                // trimmed, so a value that was never encrypted comes back as itself.
                return cipher.Trim();
            }
        }
        //アーカイブ追加、そして20分でキャンセル
        public static bool AddArchive(Logging logging, Rpay_Log log, string[] SourceFile, string OrderLog, string Archive, object obj, string Message, bool isCancel)
        {
            // Copies the files and writes the log on a worker task while this thread polls until
            // the task ends or 1,200,000 ms (20 minutes) pass.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            const long timeoutMilliseconds = 1200000; //Timeout時間(ミリ秒単位)
            // Set by the task as its last step; the loop stops on either this flag or task
            // completion.
            bool End = false;

            Task task = Task.Run(() =>
            {
                logging.LoggingFile(SourceFile, OrderLog, Archive);
                log.LogWrite("", obj, MethodBase.GetCurrentMethod(), Message + Archive);
                End = true;
            });

            // This loop busy-polls with no sleep, so the calling thread stays fully occupied until
            // it exits.
            while ((!task.IsCompleted)&&(!End))
            {
                if (sw.ElapsedMilliseconds > timeoutMilliseconds)
                {
                    sw.Stop();
                    log.LogWrite("", obj, MethodBase.GetCurrentMethod(), "タスクのキャンセルが行われました");
                    // Nothing cancels the task, so after the timeout it keeps running in the
                    // background.
                    isCancel = true;
                    break;
                }
            }

            // isCancel is a value parameter, so the return value is the only result: the value
            // passed in, or true after a timeout.
            return isCancel;
        }

        /// <summary>
        /// ログの保存
        /// </summary>
        public class Logging
        {
            /// <summary>
            /// Fixed to the millisecond when the instance is created, so every file copied by one
            /// Logging instance gets the same prefix.
            /// </summary>
            readonly string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            
            public void LoggingFile(string[] SourceFiles, string DestDirectory, string ArchiveFile)
            {
                // Trailing backslashes are trimmed so that the joined path has exactly one
                // separator; leading ones (a network share) stay.
                DestDirectory = DestDirectory.TrimEnd('\\');
                foreach (var file in SourceFiles)
                {
                    // A source file "orders.csv" is stored as "<timestamp>_orders.csv", both in
                    // DestDirectory and as its entry name in the archive.
                    var destFile = timestamp + "_" + Path.GetFileName(file);
                    try
                    {
                        // File.Copy does not overwrite, so an existing destination throws. That
                        // file is then neither copied nor added to the archive, and the loop moves
                        // on.
                        System.IO.File.Copy(file, DestDirectory + "\\" + destFile);
                        // Update mode creates the archive if it is missing; the archive is opened
                        // and closed once for each file.
                        using (ZipArchive archive = ZipFile.Open(ArchiveFile, ZipArchiveMode.Update))
                        {
                            archive.CreateEntryFromFile(DestDirectory + "\\" + destFile, destFile);
                        }
                    }
                    catch (Exception) { }
                }
            }
        }
    }
}
