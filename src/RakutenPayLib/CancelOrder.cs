/*
 * Cancels orders read from a CSV file and collects the API's per-order messages for a CSV report.
 * ImportCsv fills the converter, which hands the rows back grouped by store. For each store,
 * executes first looks up the progress of every order in batches. It then sends one cancel request
 * per row, to one of two endpoints chosen by that progress. ExportMessageCsv appends each store's
 * collected messages to the output file. The three calls share the converter, the per-store
 * message lists and the error flag, so they run in that order on one instance, and isError is read
 * afterwards.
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
    public class CancelOrder
    {
        /// <summary>
        /// Holds the imported rows and returns them grouped per store key; ImportCsv fills it and
        /// executes reads it.
        /// </summary>
        CsvJsonConverter.CancelOrder converter;
        /// <summary>
        /// Store key to credential maps; both are read with the same store key, so a store present
        /// in storeKeys must also be present in storeSecrets.
        /// </summary>
        Dictionary<string, string> storeKeys;
        Dictionary<string, string> storeSecrets;
        /// <summary>
        /// Messages to export, one list per configured store, all created in the constructor;
        /// executes adds only under stores found in storeKeys, so indexing never meets a missing
        /// key.
        /// </summary>
        Dictionary<string, List<CancelOrderMessageCsv>> storeResponseMessages;
        LocalConfig.RpaySetting localConfig;
        Rpay_Log log;

        /// <summary>
        /// Set to true by any ERROR or WARN message and set back to false nowhere but the
        /// constructor, so it reports whether any batch or row of any store had a problem.
        /// </summary>
        private bool _isError;

        public bool isError { get { return _isError; } }

        /// <summary>
        /// InFile and OutFile are file names under DataDirectory; ExecType is the prefix of several
        /// log messages.
        /// </summary>
        string InFile;
        string OutFile;
        string ExecType;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="localConfig">ローカル設定</param>
        /// <param name="storeKeys">店舗URLリスト</param>
        /// <param name="storeSecrets">店舗シークレットキーリスト</param>
        /// <param name="log">ログ管理クラス</param>
        public CancelOrder(LocalConfig.RpaySetting localConfig, Dictionary<string, string> storeKeys, Dictionary<string, string> storeSecrets, Rpay_Log log, string InFile, string OutFile, string ExecType, string ApiEndpoint)
        {
            this.localConfig = localConfig;
            converter = new CsvJsonConverter.CancelOrder();
            this.storeKeys = storeKeys;
            this.storeSecrets = storeSecrets;
            storeResponseMessages = new Dictionary<string, List<CancelOrderMessageCsv>>();
            // Each configured store starts with an empty message list; a store that appears only
            // in the CSV gets none.
            foreach (var key in storeKeys)
            {
                storeResponseMessages[key.Key] = new List<CancelOrderMessageCsv>();
            }
            this.log = log;

            this._isError = false;
            this.InFile = InFile;
            this.OutFile = OutFile;
            this.ExecType = ExecType;
        }


        public void ImportCsv()
        {
            // Counts imported rows for the log; for example, a header plus 3 data rows logs 3.
            int num = 0;
            //CsvファイルからCSVModelクラスのリストに変換
            using (var streamReader = new StreamReader(localConfig.DataDirectory + @"\" + InFile, IF.IN.enc))
            using (var csv = new CsvReader(streamReader))
            {
                // The first record is read as the header, and a null HeaderValidated turns off
                // CsvHelper's header validation.
                csv.Configuration.HasHeaderRecord = true;
                csv.Configuration.HeaderValidated = null;
                // The class map defines how CSV columns bind to CancelOrderCsv properties.
                csv.Configuration.RegisterClassMap<CancelOrderCsvMap>();
                //CSVファイルの値をListに格納する。
                foreach (var temp in csv.GetRecords<CancelOrderCsv>())
                {
                    // Each record is handed to the converter as CsvHelper streams it.
                    converter.AddRow(temp);
                    num++;
                }
            }
            log.LogWrite("", this, System.Reflection.MethodInfo.GetCurrentMethod(), "CSVインポート[" + num + "]" ,this.InFile);
        }

        public void executes()
        {
            // Order number to progress code from the status lookup; rebuilt for each store, so one
            // store's lookups never choose another store's endpoint.
            Dictionary<string, string> dicOrderProgress;
            //店舗ごと
            foreach (var StoreRequests in converter.getAllStoreRequests())
            {
                //実行(*100)
                dicOrderProgress = new Dictionary<string, string>();
                // The status lookup runs only for a store in storeKeys; the rows of any other store
                // reach the "store not found" log below.
                if (storeKeys.ContainsKey(StoreRequests.Key))
                {
                // One status client per store, built from the configured user ID and that store's
                // key and secret.
                GetOrder getorder = new GetOrder(localConfig.UserId, StoreRequests.Key, storeKeys[StoreRequests.Key], storeSecrets[StoreRequests.Key], log);
                // One request object serves every batch; its list is filled per batch and cleared
                // once the batch's call is handled.
                RequestJson.getOrder rqjson = new RequestJson.getOrder();
                // Order numbers go to the status lookup in batches of 100. For example, 250 orders
                // make calls of 100, 100 and 50, and every call's errors and messages are recorded.
                foreach (var batch in StoreRequests.Value.Chunk(100))
                {
                    foreach (var request in batch)
                    {
                        // Only the orderNumber field of each row goes into the lookup.
                        rqjson.orderNumberList.Add((string)request["orderNumber"]);
                    }
                    if (rqjson.orderNumberList.Count > 0)
                    {
                        ResponseJson.getOrder getorderResponse = getorder.getStatus(rqjson);
                        // A non-null Results is a call-level error covering the whole batch, so
                        // one ERROR message is added for every order number sent. Each order then
                        // gets an output row even though the API returned no message for it.
                        if (getorderResponse.Results != null)
                        {
                            log.LogWrite(StoreRequests.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "Resultsエラー[" + "ErrorCode]" + getorderResponse.Results.errorCode + "[Message]" + getorderResponse.Results.message);

                            foreach (var orderNumber in rqjson.orderNumberList)
                            {
                                ResponseJson.getOrder.MessageModel_Class message = new ResponseJson.getOrder.MessageModel_Class
                                {
                                    orderNumber = orderNumber,
                                    messageType = "ERROR",
                                    messageCode = getorderResponse.Results.errorCode,
                                    message = getorderResponse.Results.message
                                };
                                // MessageModelList may be null in the response, so it is created
                                // on first use.
                                if (getorderResponse.MessageModelList == null)
                                {
                                    getorderResponse.MessageModelList = new List<ResponseJson.getOrder.MessageModel_Class>();
                                }
                                getorderResponse.MessageModelList.Add(message);
                            }
                        }
                        if (getorderResponse.MessageModelList != null)
                        {
                            foreach (var modelMessage in getorderResponse.MessageModelList)
                            {
                                CancelOrderMessageCsv messageCsv = new CancelOrderMessageCsv()
                                {
                                    orderNumber = modelMessage.orderNumber,
                                    messageType = modelMessage.messageType,
                                    messageCode = modelMessage.messageCode,
                                    message = modelMessage.message
                                };
                                //CSV出力情報登録
                                storeResponseMessages[StoreRequests.Key].Add(messageCsv);
                                // ERROR and WARN both mark the run as failed; any other message
                                // type is only exported.
                                if (modelMessage.messageType == "ERROR" || modelMessage.messageType == "WARN")
                                {
                                    this._isError = true;
                                    log.LogWrite(StoreRequests.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "エラーあり[" + modelMessage.messageType + "]" + "[OrderNumber]" + modelMessage.orderNumber + "[Code]" + modelMessage.messageCode + "[Message]" + modelMessage.message);
                                }
                            }
                            log.LogWrite(StoreRequests.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), this.ExecType + "_MessageModelList取得");
                        }
                        // The status map is filled from OrderModelList even when Results reported an
                        // error; an error response may leave it null.
                        if (getorderResponse.OrderModelList != null)
                        {
                            foreach (var order in getorderResponse.OrderModelList)
                            {
                                // A repeated order number overwrites its earlier progress code.
                                dicOrderProgress[order.orderNumber] = order.orderProgress;
                            }
                        }
                        // Without this, the next batch would resend this batch's numbers: the
                        // second call of 100 would carry 200.
                        rqjson.orderNumberList.Clear();
                    }
                }
                }

                // Second pass over the same rows. It runs only after every status batch of this
                // store is done, because the endpoint depends on the collected progress codes.
                foreach (var request in StoreRequests.Value)
                {
                   
                    //当該店舗のエンドポイントと情報取得
                    if (storeKeys.ContainsKey(StoreRequests.Key))
                    {


                        string Url = "";
                        // An order missing from the status map, for example one the lookup did not
                        // return, is skipped: no request is sent, and only the lookup's own message
                        // for it, if any, is recorded.
                        if (dicOrderProgress.ContainsKey((string)request["orderNumber"]))
                        {
                            // Codes 100, 200, 300, 400 and 900 go to the plain cancel endpoint,
                            // and 500 through 800 go to the after-shipping one; for example, an
                            // order reported as 600 is cancelled through cancelOrderAfterShipping.
                            switch (dicOrderProgress[(string)request["orderNumber"]])
                            {
                                case "100":
                                case "200":
                                case "300":
                                case "400":
                                case "900":
                                    Url = ApiEndpoint.cancelOrder;
                                    break;
                                case "500":
                                case "600":
                                case "700":
                                case "800":
                                    Url = ApiEndpoint.cancelOrderAfterShipping;
                                    break;
                            }
                            // Each row is sent as its own request with the store's key and secret,
                            // and the reply is read as ResponseJson.CancelOrder.
                            ResponseJson.CancelOrder responseJson =  Library.execute<ResponseJson.CancelOrder>(Url, request , storeKeys[StoreRequests.Key], storeSecrets[StoreRequests.Key], log);

                            log.LogWrite(StoreRequests.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), this.ExecType + "_Result取得");

                            // As in the lookup, a call-level error becomes one ERROR message per
                            // order number in this row's orderNumberList; for example, a row with
                            // 3 numbers yields 3 ERROR rows.
                            if (responseJson.Results != null)
                            {
                                log.LogWrite(StoreRequests.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "Resultsエラー[" + "ErrorCode]" + responseJson.Results.errorCode + "[Message]" + responseJson.Results.message);

                                foreach (var orderNumber in (List<string>)request["orderNumberList"])
                                {
                                    ResponseJson.CancelOrder.MessageModel_Class message = new ResponseJson.CancelOrder.MessageModel_Class
                                    {
                                        orderNumber = orderNumber,
                                        messageType = "ERROR",
                                        messageCode = responseJson.Results.errorCode,
                                        message = responseJson.Results.message
                                    };
                                    if (responseJson.MessageModelList == null)
                                    {
                                        responseJson.MessageModelList = new List<ResponseJson.CancelOrder.MessageModel_Class>();
                                    }
                                    responseJson.MessageModelList.Add(message);
                                }
                            }
                            if (responseJson.MessageModelList != null)
                            {
                                foreach (var modelMessage in responseJson.MessageModelList)
                                {
                                    CancelOrderMessageCsv messageCsv = new CancelOrderMessageCsv()
                                    {
                                        orderNumber = modelMessage.orderNumber,
                                        messageType = modelMessage.messageType,
                                        messageCode = modelMessage.messageCode,
                                        message = modelMessage.message
                                    };
                                    //CSV出力情報登録
                                    storeResponseMessages[StoreRequests.Key].Add(messageCsv);
                                    // Same rule as for the lookup: ERROR or WARN sets the flag and
                                    // writes a log line naming the order.
                                    if (modelMessage.messageType == "ERROR" || modelMessage.messageType == "WARN")
                                    {
                                        this._isError = true;
                                        log.LogWrite(StoreRequests.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "エラーあり[" + modelMessage.messageType + "]" + "[OrderNumber]" + modelMessage.orderNumber + "[Code]" + modelMessage.messageCode + "[Message]" + modelMessage.message);
                                    }
                                }
                                log.LogWrite(StoreRequests.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), this.ExecType + "_MessageModelList取得");
                            }
                        }

                    }
                    else
                    {
                        // Rows of a store missing from storeKeys are logged once per row, with the
                        // input file name, and produce no output messages.
                        log.LogWrite(StoreRequests.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "該当する店舗IDが存在しません[" + StoreRequests.Key + "]", InFile);
                    }
                }
            }
        }

        /// <summary>
        /// Writes stores one after another into the same output file, each through its own writer
        /// opened in append mode; if no store has messages, the file is not touched.
        /// </summary>
        public void ExportMessageCsv()
        {
            //店舗ごと
            foreach (var storeResponseMessage in storeResponseMessages)
            {
                // A store without messages opens no writer.
                if (storeResponseMessage.Value.Count > 0)
                {
                    //appendmode : true     極力肥大化を防げるよう、１回ごとに以下を実施する
                    using (var streamWriter = new StreamWriter(localConfig.DataDirectory + @"\" + OutFile, true, IF.OUT.enc))
                    using (var csv = new CsvWriter(streamWriter))
                    {
                        // Only a new, empty file gets the header; appended blocks carry none.
                        csv.Configuration.HasHeaderRecord = streamWriter.BaseStream.Length == 0;
                        csv.Configuration.RegisterClassMap<CancelOrderMessageCsvMap>();
                        // Every field is quoted, whatever its contents.
                        csv.Configuration.QuoteAllFields = true;
                        csv.WriteRecords(storeResponseMessage.Value);
                    }
                    // Logs the store's row count along with both file names.
                    log.LogWrite(storeResponseMessage.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), this.ExecType + "_MessageModelList出力[" + storeResponseMessage.Value.Count + "]", this.InFile, this.OutFile);
                }
            }
        }
    }
}
