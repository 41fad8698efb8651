/*
 * Confirms orders read from a CSV file and collects the API's per-order messages for a CSV report.
 * ImportCsv reads the fixed input file into the converter, which groups the rows by store. For
 * each known store, executes sends every row as one request to the confirm endpoint and turns the
 * result into message rows. ExportMessageCsv appends those rows, store by store, to the fixed
 * output file. The converter, the per-store message lists and the error flag are shared, so the
 * calls run in that order on one instance.
 */
using static RakutenPayLib.Csv.Out;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;
using CsvHelper;
using RakutenPayLib.RequestJson;
using static RakutenPayLib.Csv.In;
using static RakutenPayLib.ResponseJson;

namespace RakutenPayLib
{
    public class ConfirmOrder
    {
        CsvJsonConverter.ConfirmOrder converter;
        Dictionary<string, string> storeKeys;
        Dictionary<string, string> storeSecrets;
        /// <summary>
        /// One list per configured store, created in the constructor; executes adds only under
        /// stores found in storeKeys.
        /// </summary>
        Dictionary<string, List<ConfirmOrderMessageCsv>> storeResponseMessages;
        LocalConfig.RpaySetting localConfig;
        Rpay_Log log;

        /// <summary>
        /// Becomes true on any ERROR or WARN message and is reset nowhere but the constructor, so
        /// one bad row marks the whole run.
        /// </summary>
        private bool _isError;

        public bool isError { get { return _isError; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="localConfig">ローカル設定</param>
        /// <param name="storeKeys">店舗URLリスト</param>
        /// <param name="storeSecrets">店舗シークレットキーリスト</param>
        /// <param name="log">ログ管理クラス</param>
        public ConfirmOrder(LocalConfig.RpaySetting localConfig, Dictionary<string, string> storeKeys, Dictionary<string, string> storeSecrets, Rpay_Log log)
        {
            this.localConfig = localConfig;
            converter = new CsvJsonConverter.ConfirmOrder();
            this.storeKeys = storeKeys;
            this.storeSecrets = storeSecrets;
            storeResponseMessages = new Dictionary<string, List<ConfirmOrderMessageCsv>>();
            foreach (var key in storeKeys)
            {
                // A store that appears only in the CSV gets no list here and is handled by the
                // not-found branch in executes.
                storeResponseMessages[key.Key] = new List<ConfirmOrderMessageCsv>();
            }
            this.log = log;

            this._isError = false;
        }


        public void ImportCsv()
        {
            int num = 0;
            //CsvファイルからCSVModelクラスのリストに変換
            using (var streamReader = new StreamReader(localConfig.DataDirectory + @"\" + IF.IN.ConfirmOrder, IF.IN.enc))
            using (var csv = new CsvReader(streamReader))
            {
                // The first record is read as the header; a null HeaderValidated turns off
                // CsvHelper's header validation.
                csv.Configuration.HasHeaderRecord = true;
                csv.Configuration.HeaderValidated = null;
                csv.Configuration.RegisterClassMap<ConfirmOrderMap>();
                //CSVファイルの値をListに格納する。
                foreach (var temp in csv.GetRecords<ConfirmOrderCsv>())
                {
                    // Records go to the converter as they are read; num only feeds the import
                    // count in the log.
                    converter.AddRow(temp);
                    num++;
                }
            }
            log.LogWrite("", this, System.Reflection.MethodInfo.GetCurrentMethod(), "CSVインポート[" + num + "]" , IF.IN.ConfirmOrder);
        }

        /// <summary>
        /// There is no status lookup here, unlike cancellation: every row of a known store goes to
        /// the same confirm endpoint, one call per row.
        /// </summary>
        public void executes()
        {
            //店舗ごと
            foreach (var StoreRequests in converter.getAllStoreRequests())
            {
                //実行(*100)
                foreach (var request in StoreRequests.Value)
                {
                    //当該店舗のエンドポイントと情報取得
                    if (storeKeys.ContainsKey(StoreRequests.Key))
                    {
                        // The store's key and secret come from the two maps under the same store
                        // key, so the store must be present in both.
                        ResponseJson.ConfirmOrder responseJson = Library.execute<ResponseJson.ConfirmOrder>(ApiEndpoint.confirmOrder, request, storeKeys[StoreRequests.Key], storeSecrets[StoreRequests.Key], log);

                        log.LogWrite(StoreRequests.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "注文確認_Result取得");
        
                        // A non-null Results means the call failed as a whole, so one ERROR
                        // message is added per order number in the row's orderNumberList. For
                        // example, a row with 3 order numbers and a Results error yields 3 ERROR
                        // rows in the report.
                        if (responseJson.Results != null)
                        {
                            log.LogWrite(StoreRequests.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "Resultsエラー[" + "ErrorCode]" + responseJson.Results.errorCode + "[Message]" + responseJson.Results.message);

                            foreach(var orderNumber in (List<string>)request["orderNumberList"])
                            {
                                ResponseJson.ConfirmOrder.MessageModel_Class message = new ResponseJson.ConfirmOrder.MessageModel_Class
                                {
                                    orderNumber = orderNumber,
                                    messageType = "ERROR",
                                    messageCode = responseJson.Results.errorCode,
                                    message = responseJson.Results.message
                                };
                                // The response may carry no list, so it is created before the
                                // first synthesized message.
                                if(responseJson.MessageModelList == null)
                                {
                                    responseJson.MessageModelList = new List<ResponseJson.ConfirmOrder.MessageModel_Class>();
                                }
                                responseJson.MessageModelList.Add(message);
                            }

                        }
                        if (responseJson.MessageModelList != null)
                        {
                            foreach(var modelMessage in responseJson.MessageModelList)
                            {
                                ConfirmOrderMessageCsv messageCsv = new ConfirmOrderMessageCsv()
                                {
                                    orderNumber = modelMessage.orderNumber,
                                    messageType = modelMessage.messageType,
                                    messageCode = modelMessage.messageCode,
                                    message = modelMessage.message
                                };
                                //CSV出力情報登録
                                storeResponseMessages[StoreRequests.Key].Add(messageCsv);
                                // ERROR and WARN both set the flag and write a log line naming the
                                // order; other types are only exported.
                                if (modelMessage.messageType == "ERROR" || modelMessage.messageType == "WARN")
                                {
                                    this._isError = true;
                                    log.LogWrite(StoreRequests.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "エラーあり[" + modelMessage.messageType + "]" + "[OrderNumber]" + modelMessage.orderNumber + "[Code]" + modelMessage.messageCode + "[Message]" + modelMessage.message);
                                }
                            }
                            log.LogWrite(StoreRequests.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "注文確認_MessageModelList取得");
                        }
                    }
                    else
                    {
                        // A store missing from storeKeys is logged once per row, with the input
                        // file name, and gets no message rows.
                        log.LogWrite(StoreRequests.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "該当する店舗IDが存在しません[" + StoreRequests.Key + "]" ,IF.IN.ConfirmOrder );
                    }
                }
            }

        }

        public void ExportMessageCsv()
        {
            //店舗ごと
            foreach (var storeResponseMessage in storeResponseMessages)
            {
                // Stores without messages open no writer, so a run with no messages leaves the
                // output file untouched.
                if (storeResponseMessage.Value.Count > 0)
                {
                    //ファイルの肥大化を防ぐため、appendModeで出力する
                    using (var streamWriter = new StreamWriter(localConfig.DataDirectory + @"\" + IF.OUT.ConfirmOrderMessage, true, IF.OUT.enc))
                    using (var csv = new CsvWriter(streamWriter))
                    {
                        // Only a new, empty file gets the header; appended blocks carry none.
                        csv.Configuration.HasHeaderRecord = streamWriter.BaseStream.Length == 0;
                        csv.Configuration.RegisterClassMap<ConfirmOrderMessageCsvMap>();
                        // Every field is quoted, whatever its contents.
                        csv.Configuration.QuoteAllFields = true;
                        csv.WriteRecords(storeResponseMessage.Value);
                    }
                    // Logs the per-store row count with the input and output file names.
                    log.LogWrite(storeResponseMessage.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "注文確認_MessageModelList出力[" + storeResponseMessage.Value.Count + "]" , IF.IN.ConfirmOrder ,IF.OUT.ConfirmOrderMessage);
                }
            }
        }
    }
}
