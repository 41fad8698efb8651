/*
 * Requests the sub-status list for one store from the API, normalizes escaped line breaks in the
 * reply, and passes the deserialized result with the store ID to a JSON-to-CSV converter.
 */
using System;
using System.Text;
using System.Windows.Forms;
using CsvHelper;
using MetroFramework.Controls;
using RestSharp;
using RestSharp.Authenticators;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Net.Http;

namespace RakutenPayLib
{
    public static class GetSubStatusList
    {
        public static void getSubStatusList(string UserId, string StoreId, string LicenseKey, string ServiceSecret, Rpay_Log log)
        {
            JsonCsvConverter.GetSubStatusList converter = new JsonCsvConverter.GetSubStatusList();
            // The stored license key is decrypted with the user and store IDs before the auth key
            // is built with the service secret.
            string apiLicenseKey = Library.Decrypt(LicenseKey, UserId, StoreId);
            Connect connect = new Connect();
            connect.CreateAuthKey(ServiceSecret, apiLicenseKey);
            // The request is sent with an empty body.
            string json = "";
            var receiveObjectData = connect.ToApi<string, string>(ApiEndpoint.getSubStatusList, json, log);
            string PostContent = receiveObjectData.Item2;
            // The two replaces first turn escaped CRLF into escaped LF, then every escaped LF into
            // escaped CRLF. Both forms end as escaped CRLF, and no sequence is doubled.
            PostContent = PostContent.Replace("\\r\\n", "\\n");
            PostContent = PostContent.Replace("\\n", "\\r\\n");
            PostContent = Library.ConvertUnicodeCharToShiftJis(PostContent);

            System.Text.Encoding utf8Enc = System.Text.Encoding.UTF8;
            System.Text.Encoding sjisEnc = System.Text.Encoding.GetEncoding("shift_jis");
            byte[] convBytes = System.Text.Encoding.Convert(utf8Enc, sjisEnc, System.Text.Encoding.UTF8.GetBytes(PostContent));
            string str = sjisEnc.GetString(convBytes);
            // The JSON is deserialized from the normalized PostContent text.
            ResponseJson.getSubStatusList jsonObject = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseJson.getSubStatusList>(PostContent);
            converter.AddJson(jsonObject, StoreId);
        }

    }
}
