/*
 * Reads one order CSV from the configured data directory, sends each selected row to an
 * order-update API endpoint, and appends the returned messages to a single output CSV. Four
 * classes repeat this pattern for delivery method, memo, orderer and remarks updates, each with
 * its own row map, converter and endpoint. Each instance expects the sequence constructor,
 * ImportCsv, executes, then ExportMessageCsv. The converter filled by ImportCsv feeds executes,
 * which fills the per-store message lists that ExportMessageCsv writes. The memo variant also
 * consults a user record from ServerConfig and clears the memo for stores whose PaidUpdate flag is
 * false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Security.Permissions;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using static RakutenPayLib.IF;
using static RakutenPayLib.Library;
using CsvHelper;
using RestSharp;
using System.Reflection;

namespace RakutenPayLib
{
    /// <summary>
    /// ☆受注配送方法更新
    /// </summary>
    public class UpdateOrderDelivery
    {
        /// <summary>
        /// Collects request rows from ImportCsv, grouped by store ID, and hands them to executes
        /// through getAllStoreRequests. It is created once in the constructor and is not reset by
        /// ImportCsv, so calling ImportCsv twice queues every row again.
        /// </summary>
        CsvJsonConverter.UpdateOrderDelivery converter = null;
        /// <summary>
        /// Maps a store ID to its API key. executes indexes it with each store ID the converter
        /// produced, so a store ID absent here throws KeyNotFoundException.
        /// </summary>
        Dictionary<string, string> storeKeys;
        /// <summary>
        /// Maps a store ID to its secret, looked up the same way as storeKeys for every request.
        /// </summary>
        Dictionary<string, string> storeSecrets;
        /// <summary>
        /// Holds one message list per store, pre-created in the constructor from storeKeys' keys.
        /// executes appends to the current store's list, and ExportMessageCsv writes each non-empty
        /// list.
        /// </summary>
        Dictionary<string, List<Csv.Out.UpdateOrderSenderMessageCsv>> storeResponseMessages;
        /// <summary>
        /// Supplies DataDirectory for both file paths and UserId for the import log.
        /// </summary>
        LocalConfig.RpaySetting localConfig = null;
        Rpay_Log log;

        /// <summary>
        /// Becomes true when any returned message is ERROR or WARN, including messages built from a
        /// Results error. Nothing resets it after construction, so it reflects every executes call
        /// on this instance.
        /// </summary>
        private bool _isError = false;
        public bool isError
        {
            get => _isError;
        }

        /// <summary>
        /// Holds the rows read by the last ImportCsv call; each call replaces the whole list.
        /// </summary>
        List<Csv.In.UpdateOrderDeliveryCsv> InCsv = new List<Csv.In.UpdateOrderDeliveryCsv>();
        /// <summary>
        /// Holds order numbers of executed rows, keyed by their six-character store prefix, and is
        /// rebuilt on each ImportCsv call.
        /// </summary>
        Dictionary<string, List<string>> StoreOrderNumber = new Dictionary<string, List<string>>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UpdateOrderDelivery(
            LocalConfig.RpaySetting localConfig,
            Dictionary<string, string> storeKeys,
            Dictionary<string, string> storeSecrets,
            Rpay_Log log
            )
        {
            this.localConfig = localConfig;

            converter = new CsvJsonConverter.UpdateOrderDelivery();
            this.storeKeys = storeKeys;
            this.storeSecrets = storeSecrets;
            storeResponseMessages = new Dictionary<string, List<Csv.Out.UpdateOrderSenderMessageCsv>>();
            // Creating the lists up front lets executes append without a ContainsKey check, for
            // every store that has a key.
            foreach (var store in storeKeys)
            {
                storeResponseMessages[store.Key] = new List<Csv.Out.UpdateOrderSenderMessageCsv>();
            }
            this.log = log;
            this._isError = false;
        }

        /// <summary>
        /// CSVインポート
        /// </summary>
        public int ImportCsv()
        {
            // Import counts go to a separate log keyed by the user ID and "Update", not to the log
            // passed to the constructor.
            var userLog = new Rpay_Log(this.localConfig.UserId, "Update");

            // Resetting here keeps earlier imports out of the per-store order list and the row
            // list; the converter is left as it is.
            this.StoreOrderNumber = new Dictionary<string, List<string>>();
            this.InCsv = new List<Csv.In.UpdateOrderDeliveryCsv>();

            var cnt = 0;
            var listInCsv = new List<Csv.In.UpdateOrderDeliveryCsv>();
            // The input path is DataDirectory joined to a fixed file name with a backslash. All
            // four update classes read this same input file, each through its own column map.
            using (var sr = new StreamReader(this.localConfig.DataDirectory + "\\" + IN.UpdateOrderSender_Order, IN.enc))
            using (var reader = new CsvReader(sr))
            {
                reader.Configuration.HasHeaderRecord = true;
                // Setting these callbacks to null stops CsvHelper from throwing when header names
                // do not match the map or a mapped field is absent. A row with missing columns
                // therefore loads with default values instead of aborting the import.
                reader.Configuration.HeaderValidated = null;
                reader.Configuration.MissingFieldFound = null;
                //Mapクラスを登録
                reader.Configuration.RegisterClassMap<Csv.In.UpdateOrderDeliveryMap>();
                // ToList forces every record to be read now, while the reader and stream are still
                // open. GetRecords is lazy and would fail once the using blocks dispose them.
                this.InCsv = reader.GetRecords<Csv.In.UpdateOrderDeliveryCsv>().ToList();
                foreach (Csv.In.UpdateOrderDeliveryCsv inCsv in this.InCsv)
                {
                    // Only rows for which IsExec returns true are grouped, counted and passed to
                    // the converter; the others stay in InCsv but are never sent.
                    if (inCsv.IsExec())
                    {
                        // The first six characters of the order number are taken as the store ID,
                        // so order number "abcdef-0001" belongs to store "abcdef". An order number
                        // shorter than six characters throws ArgumentOutOfRangeException.
                        string StoreId = inCsv.OrderNumber.Substring(0, 6);
                        if (!this.StoreOrderNumber.ContainsKey(StoreId))
                        {
                            StoreOrderNumber[StoreId] = new List<string>();
                        }
                        this.StoreOrderNumber[StoreId].Add(inCsv.OrderNumber);

                        // cnt counts only rows that passed IsExec, so the returned number is how
                        // many rows were queued, not how many the file held.
                        cnt++;
                        converter.AddRow(inCsv);
                    }
                }
            }

            // The count is logged together with the input file name, so each import can be matched
            // to its source.
            userLog.LogWrite("", this, System.Reflection.MethodInfo.GetCurrentMethod(), "CSVインポート[" + cnt.ToString() + "]", IN.UpdateOrderSender_Order);

            return cnt;
        }

        /// <summary>
        /// 実行
        /// </summary>
        public void executes()
        {
            // ストアごとのレスポンスを作成
            foreach (var record in converter.getAllStoreRequests())  // ストアIDごとのリクエスト
            {
                // record.Key is the store ID and record.Value holds that store's requests. Each
                // request is sent in its own call, in the order the converter yields them.
                foreach (var request in record.Value)  // Dictionaryを1行ずつ実行
                {
                    // Library.execute sends the request to the delivery-update endpoint with this
                    // store's key and secret and returns a typed response. Problems come back
                    // either in Results or in MessageModelList.
                    var response = Library.execute<ResponseJson.UpdateOrderDelivery>(ApiEndpoint.updateOrderDelivery, request, storeKeys[record.Key], storeSecrets[record.Key],log);

                    // A non-null Results marks a call-level error. It is logged, then turned into
                    // an ERROR message for the request's order number, so it reaches the output
                    // CSV and sets isError in the loop below.
                    if (response.Results != null)
                    {
                        log.LogWrite(record.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "Resultsエラー[ErrorCode]" + response.Results.errorCode + "[Message]" + response.Results.message);

                        //あったら、ResponseJsonのUpdateOrder用のMessageModelListへ追加する
                        ResponseJson.UpdateOrderDelivery.MessageModel_Class MessageModel = new ResponseJson.UpdateOrderDelivery.MessageModel_Class();
                        // The order number is taken from the request, because a Results error
                        // carries no per-order message to copy it from.
                        MessageModel.orderNumber = (string)request["orderNumber"];
                        MessageModel.messageType = "ERROR";
                        MessageModel.messageCode = response.Results.errorCode;
                        MessageModel.message = response.Results.message;
                        // The list is created when the response had none, so the synthetic error
                        // message is still written.
                        if (response.MessageModelList == null)
                        {
                            response.MessageModelList = new List<ResponseJson.UpdateOrderDelivery.MessageModel_Class>();
                        }
                        response.MessageModelList.Add(MessageModel);
                    }

                    if (response.MessageModelList != null)
                    {
                        foreach (ResponseJson.UpdateOrderDelivery.MessageModel_Class item in response.MessageModelList)
                        {

                            var csvRecord = new Csv.Out.UpdateOrderSenderMessageCsv();
                            csvRecord.orderNumber = item.orderNumber;
                            csvRecord.messageType = item.messageType;
                            csvRecord.messageCode = item.messageCode;
                            csvRecord.message = item.message;
                            storeResponseMessages[record.Key].Add(csvRecord);

                            // Only ERROR and WARN set the error flag and are logged. Other message
                            // types are still written to the CSV but leave isError unchanged.
                            if (item.messageType == "ERROR" || item.messageType == "WARN")
                            {
                                this._isError = true;
                                log.LogWrite(record.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "エラーあり[" + item.messageType + "][OrderNumber]" + item.orderNumber + "[Code]" + item.messageCode + "[Message]" + item.message);

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 出力
        /// </summary>
        public void ExportMessageCsv()
        {
            // Stores whose list stayed empty are skipped, so no file is opened and no log line is
            // written for them.
            foreach (var item in storeResponseMessages)
            {
                if (item.Value.Count > 0)
                {
                    // The second argument, true, opens the file for appending. Each store's
                    // messages, and those of the other update classes, accumulate in one output
                    // file instead of overwriting it, and the file is reopened for each store.
                    using (var sw = new StreamWriter(localConfig.DataDirectory + "\\" + OUT.UpdateOrderSenderMessage, true, OUT.enc))
                    using (var csv = new CsvWriter(sw))
                    {
                        // No header row is written, so repeated appends leave only data lines.
                        // Quoting all fields keeps commas or line breaks inside a message from
                        // splitting a column.
                        csv.Configuration.HasHeaderRecord = false;
                        //Mapクラスを登録
                        csv.Configuration.RegisterClassMap<Csv.Out.UpdateOrderSenderMessageCsvMap>();
                        csv.Configuration.QuoteAllFields = true;
                        //出力
                        csv.WriteRecords(item.Value);
                    }
                    // Logged once per store, after its rows are flushed and the writer is
                    // disposed.
                    log.LogWrite(item.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "配送方法更新_MessageModelList出力", "", OUT.UpdateOrderSenderMessage);
                }
            }
        }
    }

    /// <summary>
    /// ☆ひとことメモ更新
    ///</summary>
    public class UpdateOrderMemo
    {
        /// <summary>
        /// Plays the same role as in the delivery class, but rows reach it only after the memo
        /// check in ImportCsv.
        /// </summary>
        CsvJsonConverter.UpdateOrderMemo converter = null;
        Dictionary<string, string> storeKeys;
        Dictionary<string, string> storeSecrets;
        /// <summary>
        /// Per-store message lists, filled by executes and written by ExportMessageCsv to the same
        /// output file the other update classes use.
        /// </summary>
        Dictionary<string, List<Csv.Out.UpdateOrderSenderMessageCsv>> storeResponseMessages;
        LocalConfig.RpaySetting localConfig = null;
        Rpay_Log log;

        /// <summary>
        /// True once any ERROR or WARN message is seen; it is never cleared after construction.
        /// </summary>
        private bool _isError = false;
        public bool isError
        {
            get => _isError;
        }

        /// <summary>
        /// Holds the memo rows from the last import, including rows whose memo was cleared.
        /// </summary>
        List<Csv.In.UpdateOrderMemoCsv> InCsv = new List<Csv.In.UpdateOrderMemoCsv>();
        Dictionary<string, List<string>> StoreOrderNumber = new Dictionary<string, List<string>>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UpdateOrderMemo(
            LocalConfig.RpaySetting localConfig,
            Dictionary<string, string> storeKeys,
            Dictionary<string, string> storeSecrets,
            Rpay_Log log
            )
        {
            this.localConfig = localConfig;

            converter = new CsvJsonConverter.UpdateOrderMemo();
            this.storeKeys = storeKeys;
            this.storeSecrets = storeSecrets;
            storeResponseMessages = new Dictionary<string, List<Csv.Out.UpdateOrderSenderMessageCsv>>();
            // Every store in storeKeys gets an empty list, so executes can append for any store it
            // has a key for.
            foreach (var store in storeKeys)
            {
                storeResponseMessages[store.Key] = new List<Csv.Out.UpdateOrderSenderMessageCsv>();
            }
            this.log = log;
            this._isError = false;
        }

        /// <summary>
        /// CSVインポート
        /// </summary>
        public int ImportCsv()
        {
            // Import counts go to a user-keyed log kept separate from the constructor's log.
            var userLog = new Rpay_Log(this.localConfig.UserId, "Update");

            //現在の利用状況確認
            var (response, jsonResult) = ServerConfig.GetRpayUserInfo(this.localConfig.UserId);
            // A failed fetch is only logged. The method carries on and still reads
            // jsonResult.Stores below.
            if (!response.IsSuccessful)
            {
                log.ErrorWrite("", this, MethodBase.GetCurrentMethod(), "[StatusCode]" + response.StatusCode.ToString() + "[Message]" + response.ErrorMessage);
            }

            this.StoreOrderNumber = new Dictionary<string, List<string>>();
            this.InCsv = new List<Csv.In.UpdateOrderMemoCsv>();

            var cnt = 0;
            var listInCsv = new List<Csv.In.UpdateOrderSender_OrderCsv>();
            // Reads the same input file as the other update classes, through the memo column map.
            using (var sr = new StreamReader(this.localConfig.DataDirectory + "\\" + IN.UpdateOrderSender_Order, IN.enc))
            using (var reader = new CsvReader(sr))
            {
                reader.Configuration.HasHeaderRecord = true;
                // Header mismatches and missing fields are tolerated instead of thrown.
                reader.Configuration.HeaderValidated = null;
                reader.Configuration.MissingFieldFound = null;
                //Mapクラスを登録
                reader.Configuration.RegisterClassMap<Csv.In.UpdateOrderMemoMap>();
                // Materialised before the reader and stream are disposed.
                this.InCsv = reader.GetRecords<Csv.In.UpdateOrderMemoCsv>().ToList();
                foreach (Csv.In.UpdateOrderMemoCsv inCsv in this.InCsv)
                {
                    if (inCsv.IsExec())
                    {
                        // Uses the same six-character store prefix rule as the other classes, so
                        // shorter order numbers throw.
                        string StoreId = inCsv.OrderNumber.Substring(0, 6);
                        if (!this.StoreOrderNumber.ContainsKey(StoreId))
                        {
                            StoreOrderNumber[StoreId] = new List<string>();
                        }
                        this.StoreOrderNumber[StoreId].Add(inCsv.OrderNumber);

                        // The count includes rows that pass the first IsExec check, even if their
                        // memo is later cleared and the row is not sent.
                        cnt++;
                        //rpayの利用状況確認してひとことメモ更新が不可の場合はNullにする
                        ServerConfig.JsonGetRpayUserInfoResult.RpayStore rpayStore = jsonResult.Stores.Find(value => value.StoreId == StoreId);
                        // The memo is cleared only when the store is listed and PaidUpdate is
                        // false. For example, a listed store "abcdef" with PaidUpdate false gets a
                        // null memo, while an unlisted store keeps its memo.
                        if (rpayStore != null && !rpayStore.PaidUpdate)
                        {
                            inCsv.Memo = null;
                        }

                        //rpay使用中でかつひとことメモがnull出なければ追加する  処理軽くする
                        if (inCsv.IsExec())
                        {
                            converter.AddRow(inCsv);
                        }
                    }
                }
            }

            // The count is logged with the input file name.
            userLog.LogWrite("", this, System.Reflection.MethodInfo.GetCurrentMethod(), "CSVインポート[" + cnt.ToString() + "]", IN.UpdateOrderSender_Order);

            return cnt;
        }

        /// <summary>
        /// 実行
        /// </summary>
        public void executes()
        {
            // ストアごとのレスポンスを作成
            foreach (var record in converter.getAllStoreRequests())  // ストアIDごとのリクエスト
            {
                // Each request for the store is sent separately, in converter order.
                foreach (var request in record.Value)  // Dictionaryを1行ずつ実行
                {
                    // Sends to the memo-update endpoint with the store's key and secret; a store
                    // ID missing from either dictionary throws.
                    var response = Library.execute<ResponseJson.UpdateOrderMemo>(ApiEndpoint.updateOrderMemo, request, storeKeys[record.Key], storeSecrets[record.Key], log);

                    // A call-level error is logged and recast as an ERROR message for the
                    // request's order number, so it reaches the CSV and sets isError.
                    if (response.Results != null)
                    {
                        log.LogWrite(record.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "Resultsエラー[ErrorCode]" + response.Results.errorCode + "[Message]" + response.Results.message);

                        //あったら、ResponseJsonのUpdateOrder用のMessageModelListへ追加する
                        ResponseJson.UpdateOrderMemo.MessageModel_Class MessageModel = new ResponseJson.UpdateOrderMemo.MessageModel_Class();
                        MessageModel.orderNumber = (string)request["orderNumber"];
                        MessageModel.messageType = "ERROR";
                        MessageModel.messageCode = response.Results.errorCode;
                        MessageModel.message = response.Results.message;
                        // The list is created if absent, so the synthetic message can be added.
                        if (response.MessageModelList == null)
                        {
                            response.MessageModelList = new List<ResponseJson.UpdateOrderMemo.MessageModel_Class>();
                        }
                        response.MessageModelList.Add(MessageModel);
                    }

                    if (response.MessageModelList != null)
                    {
                        foreach (ResponseJson.UpdateOrderMemo.MessageModel_Class item in response.MessageModelList)
                        {
                            var csvRecord = new Csv.Out.UpdateOrderSenderMessageCsv();
                            csvRecord.orderNumber = item.orderNumber;
                            csvRecord.messageType = item.messageType;
                            csvRecord.messageCode = item.messageCode;
                            csvRecord.message = item.message;
                            storeResponseMessages[record.Key].Add(csvRecord);

                            // Only ERROR and WARN set the flag and are logged; every message type
                            // is written out.
                            if (item.messageType == "ERROR" || item.messageType == "WARN")
                            {
                                this._isError = true;
                                log.LogWrite(record.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "エラーあり[" + item.messageType + "][OrderNumber]" + item.orderNumber + "[Code]" + item.messageCode + "[Message]" + item.message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 出力
        /// </summary>
        public void ExportMessageCsv()
        {
            // Store lists that stayed empty are skipped.
            foreach (var item in storeResponseMessages)
            {
                if (item.Value.Count > 0)
                {
                    // Opened in append mode once per store, sharing the output file with the other
                    // update classes.
                    using (var sw = new StreamWriter(localConfig.DataDirectory + "\\" + OUT.UpdateOrderSenderMessage, true, OUT.enc))
                    using (var csv = new CsvWriter(sw))
                    {
                        // No header and all fields quoted, as in the delivery export, so appended
                        // blocks stay uniform.
                        csv.Configuration.HasHeaderRecord = false;
                        //Mapクラスを登録
                        csv.Configuration.RegisterClassMap<Csv.Out.UpdateOrderSenderMessageCsvMap>();
                        csv.Configuration.QuoteAllFields = true;
                        //出力
                        csv.WriteRecords(item.Value);
                    }
                    // One log line is written per store.
                    log.LogWrite(item.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "ひとことメモ更新_MessageModelList出力", "", OUT.UpdateOrderSenderMessage);
                }
            }
        }
    }

    /// <summary>
    /// 注文者情報更新
    /// </summary>
    public class UpdateOrderOrderer
    {
        /// <summary>
        /// Request rows queued by ImportCsv, grouped per store; they are not reset between imports.
        /// </summary>
        CsvJsonConverter.UpdateOrderOrderer converter = null;
        Dictionary<string, string> storeKeys;
        Dictionary<string, string> storeSecrets;
        /// <summary>
        /// Per-store message lists, pre-created from the keys of storeKeys.
        /// </summary>
        Dictionary<string, List<Csv.Out.UpdateOrderSenderMessageCsv>> storeResponseMessages;
        LocalConfig.RpaySetting localConfig = null;
        Rpay_Log log;

        /// <summary>
        /// Set by executes on any ERROR or WARN message and never cleared.
        /// </summary>
        private bool _isError = false;
        public bool isError
        {
            get => _isError;
        }

        List<Csv.In.UpdateOrderOrdererCsv> InCsv = new List<Csv.In.UpdateOrderOrdererCsv>();
        Dictionary<string, List<string>> StoreOrderNumber = new Dictionary<string, List<string>>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UpdateOrderOrderer(
            LocalConfig.RpaySetting localConfig,
            Dictionary<string, string> storeKeys,
            Dictionary<string, string> storeSecrets,
            Rpay_Log log
            )
        {
            this.localConfig = localConfig;

            converter = new CsvJsonConverter.UpdateOrderOrderer();
            this.storeKeys = storeKeys;
            this.storeSecrets = storeSecrets;
            storeResponseMessages = new Dictionary<string, List<Csv.Out.UpdateOrderSenderMessageCsv>>();
            // A list exists for every store that has a key, so executes appends directly.
            foreach (var store in storeKeys)
            {
                storeResponseMessages[store.Key] = new List<Csv.Out.UpdateOrderSenderMessageCsv>();
            }
            this.log = log;
            this._isError = false;
        }

        /// <summary>
        /// CSVインポート
        /// </summary>
        public int ImportCsv()
        {
            // A separate user-keyed log receives the import count.
            var userLog = new Rpay_Log(this.localConfig.UserId, "Update");

            // Per-import state is reset here; the converter is not.
            this.StoreOrderNumber = new Dictionary<string, List<string>>();
            this.InCsv = new List<Csv.In.UpdateOrderOrdererCsv>();

            var cnt = 0;
            var listInCsv = new List<Csv.In.UpdateOrderOrdererCsv>();
            // Reads the same input file as the other classes, through the orderer map.
            using (var sr = new StreamReader(this.localConfig.DataDirectory + "\\" + IN.UpdateOrderSender_Order, IN.enc))
            using (var reader = new CsvReader(sr))
            {
                reader.Configuration.HasHeaderRecord = true;
                // Header mismatches and missing fields are tolerated.
                reader.Configuration.HeaderValidated = null;
                reader.Configuration.MissingFieldFound = null;
                //Mapクラスを登録
                reader.Configuration.RegisterClassMap<Csv.In.UpdateOrderOrdererMap>();
                // All records are read before the stream closes, because GetRecords is lazy.
                this.InCsv = reader.GetRecords<Csv.In.UpdateOrderOrdererCsv>().ToList();
                foreach (Csv.In.UpdateOrderOrdererCsv inCsv in this.InCsv)
                {
                    // Rows that fail IsExec are skipped entirely.
                    if (inCsv.IsExec())
                    {
                        // The store ID is the order number's first six characters, so at least six
                        // are required.
                        string StoreId = inCsv.OrderNumber.Substring(0, 6);
                        if (!this.StoreOrderNumber.ContainsKey(StoreId))
                        {
                            StoreOrderNumber[StoreId] = new List<string>();
                        }
                        this.StoreOrderNumber[StoreId].Add(inCsv.OrderNumber);

                        cnt++;
                        // Queued for executes under the derived store ID.
                        converter.AddRow(inCsv);
                    }
                }
            }

            userLog.LogWrite("", this, System.Reflection.MethodInfo.GetCurrentMethod(), "CSVインポート[" + cnt.ToString() + "]", IN.UpdateOrderSender_Order);

            return cnt;
        }

        /// <summary>
        /// 実行
        /// </summary>
        public void executes()
        {
            // ストアごとのレスポンスを作成
            foreach (var record in converter.getAllStoreRequests())  // ストアIDごとのリクエスト
            {
                foreach (var request in record.Value)  // Dictionaryを1行ずつ実行
                {
                    // Sends each request to the orderer-update endpoint with the store's
                    // credentials.
                    var response = Library.execute<ResponseJson.UpdateOrderOrderer>(ApiEndpoint.updateOrderOrderer, request, storeKeys[record.Key], storeSecrets[record.Key], log);

                    // A Results error is logged and recast as an ERROR message for the request's
                    // order number.
                    if (response.Results != null)
                    {
                        log.LogWrite(record.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "Resultsエラー[ErrorCode]" + response.Results.errorCode + "[Message]" + response.Results.message);

                        //あったら、ResponseJsonのUpdateOrder用のMessageModelListへ追加する
                        ResponseJson.UpdateOrderOrderer.MessageModel_Class MessageModel = new ResponseJson.UpdateOrderOrderer.MessageModel_Class();
                        MessageModel.orderNumber = (string)request["orderNumber"];
                        MessageModel.messageType = "ERROR";
                        MessageModel.messageCode = response.Results.errorCode;
                        MessageModel.message = response.Results.message;
                        if (response.MessageModelList == null)
                        {
                            response.MessageModelList = new List<ResponseJson.UpdateOrderOrderer.MessageModel_Class>();
                        }
                        response.MessageModelList.Add(MessageModel);
                    }

                    // All messages are copied to the store's output list; ERROR and WARN also set
                    // isError.
                    if (response.MessageModelList != null)
                    {
                        foreach (ResponseJson.UpdateOrderOrderer.MessageModel_Class item in response.MessageModelList)
                        {

                            var csvRecord = new Csv.Out.UpdateOrderSenderMessageCsv();
                            csvRecord.orderNumber = item.orderNumber;
                            csvRecord.messageType = item.messageType;
                            csvRecord.messageCode = item.messageCode;
                            csvRecord.message = item.message;
                            storeResponseMessages[record.Key].Add(csvRecord);

                            if (item.messageType == "ERROR" || item.messageType == "WARN")
                            {
                                this._isError = true;
                                log.LogWrite(record.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "エラーあり[" + item.messageType + "][OrderNumber]" + item.orderNumber + "[Code]" + item.messageCode + "[Message]" + item.message);

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 出力
        /// </summary>
        public void ExportMessageCsv()
        {
            // Stores with no messages are skipped.
            foreach (var item in storeResponseMessages)
            {
                if (item.Value.Count > 0)
                {
                    // Opened in append mode and reopened per store, into the shared output file.
                    using (var sw = new StreamWriter(localConfig.DataDirectory + "\\" + OUT.UpdateOrderSenderMessage, true, OUT.enc))
                    using (var csv = new CsvWriter(sw))
                    {
                        // No header row, and all fields are quoted.
                        csv.Configuration.HasHeaderRecord = false;
                        //Mapクラスを登録
                        csv.Configuration.RegisterClassMap<Csv.Out.UpdateOrderSenderMessageCsvMap>();
                        csv.Configuration.QuoteAllFields = true;
                        //出力
                        csv.WriteRecords(item.Value);
                    }
                    // Logged once per store after writing.
                    log.LogWrite(item.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "注文者情報更新_MessageModelList出力", "", OUT.UpdateOrderSenderMessage);
                }
            }
        }
    }

    /// <summary>
    /// ☆配送に関する備考更新
    /// </summary>
    public class UpdateOrderRemarks
    {
        /// <summary>
        /// Request rows queued by ImportCsv per store; they accumulate across repeated imports.
        /// </summary>
        CsvJsonConverter.UpdateOrderRemarks converter = null;
        Dictionary<string, string> storeKeys;
        Dictionary<string, string> storeSecrets;
        /// <summary>
        /// Per-store output lists, pre-created from the keys of storeKeys.
        /// </summary>
        Dictionary<string, List<Csv.Out.UpdateOrderSenderMessageCsv>> storeResponseMessages;
        LocalConfig.RpaySetting localConfig = null;
        Rpay_Log log;

        /// <summary>
        /// Set on any ERROR or WARN message and never cleared.
        /// </summary>
        private bool _isError = false;
        public bool isError
        {
            get => _isError;
        }

        List<Csv.In.UpdateOrderRemarksCsv> InCsv = new List<Csv.In.UpdateOrderRemarksCsv>();
        Dictionary<string, List<string>> StoreOrderNumber = new Dictionary<string, List<string>>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UpdateOrderRemarks(
            LocalConfig.RpaySetting localConfig,
            Dictionary<string, string> storeKeys,
            Dictionary<string, string> storeSecrets,
            Rpay_Log log
            )
        {
            this.localConfig = localConfig;

            converter = new CsvJsonConverter.UpdateOrderRemarks();
            this.storeKeys = storeKeys;
            this.storeSecrets = storeSecrets;
            storeResponseMessages = new Dictionary<string, List<Csv.Out.UpdateOrderSenderMessageCsv>>();
            // Every keyed store gets an empty list ahead of executes.
            foreach (var store in storeKeys)
            {
                storeResponseMessages[store.Key] = new List<Csv.Out.UpdateOrderSenderMessageCsv>();
            }
            this.log = log;
            this._isError = false;
        }

        /// <summary>
        /// CSVインポート
        /// </summary>
        public int ImportCsv()
        {
            // The import count goes to a separate user-keyed log.
            var userLog = new Rpay_Log(this.localConfig.UserId, "Update");

            // Per-import state is cleared; the converter keeps earlier rows.
            this.StoreOrderNumber = new Dictionary<string, List<string>>();
            this.InCsv = new List<Csv.In.UpdateOrderRemarksCsv>();

            var cnt = 0;
            var listInCsv = new List<Csv.In.UpdateOrderRemarksCsv>();
            // Reads the same input file through the remarks map.
            using (var sr = new StreamReader(this.localConfig.DataDirectory + "\\" + IN.UpdateOrderSender_Order, IN.enc))
            using (var reader = new CsvReader(sr))
            {
                reader.Configuration.HasHeaderRecord = true;
                // Missing columns load as defaults instead of throwing.
                reader.Configuration.HeaderValidated = null;
                reader.Configuration.MissingFieldFound = null;
                //Mapクラスを登録
                reader.Configuration.RegisterClassMap<Csv.In.UpdateOrderRemarksMap>();
                // Materialised while the stream is still open.
                this.InCsv = reader.GetRecords<Csv.In.UpdateOrderRemarksCsv>().ToList();
                foreach (Csv.In.UpdateOrderRemarksCsv inCsv in this.InCsv)
                {
                    // Only rows passing IsExec are grouped, counted and queued.
                    if (inCsv.IsExec())
                    {
                        // The store ID is the first six characters; shorter order numbers throw.
                        string StoreId = inCsv.OrderNumber.Substring(0, 6);
                        if (!this.StoreOrderNumber.ContainsKey(StoreId))
                        {
                            StoreOrderNumber[StoreId] = new List<string>();
                        }
                        this.StoreOrderNumber[StoreId].Add(inCsv.OrderNumber);

                        cnt++;
                        // Queued for executes under this store.
                        converter.AddRow(inCsv);
                    }
                }
            }

            userLog.LogWrite("", this, System.Reflection.MethodInfo.GetCurrentMethod(), "CSVインポート[" + cnt.ToString() + "]", IN.UpdateOrderSender_Order);

            return cnt;
        }

        /// <summary>
        /// 実行
        /// </summary>
        public void executes()
        {
            // ストアごとのレスポンスを作成
            foreach (var record in converter.getAllStoreRequests())  // ストアIDごとのリクエスト
            {
                foreach (var request in record.Value)  // Dictionaryを1行ずつ実行
                {
                    // Sends to the remarks-update endpoint with the store's key and secret.
                    var response = Library.execute<ResponseJson.UpdateOrderRemarks>(ApiEndpoint.updateOrderRemarks, request, storeKeys[record.Key], storeSecrets[record.Key], log);

                    // A call-level error becomes an ERROR message for the request's order number,
                    // so it is exported and sets isError.
                    if (response.Results != null)
                    {
                        log.LogWrite(record.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "Resultsエラー[ErrorCode]" + response.Results.errorCode + "[Message]" + response.Results.message);

                        //あったら、ResponseJsonのUpdateOrder用のMessageModelListへ追加する
                        ResponseJson.UpdateOrderRemarks.MessageModel_Class MessageModel = new ResponseJson.UpdateOrderRemarks.MessageModel_Class();
                        MessageModel.orderNumber = (string)request["orderNumber"];
                        MessageModel.messageType = "ERROR";
                        MessageModel.messageCode = response.Results.errorCode;
                        MessageModel.message = response.Results.message;
                        // The list is created if absent, so the synthetic message is kept.
                        if (response.MessageModelList == null)
                        {
                            response.MessageModelList = new List<ResponseJson.UpdateOrderRemarks.MessageModel_Class>();
                        }
                        response.MessageModelList.Add(MessageModel);
                    }

                    // Every message is exported; only ERROR and WARN flag the run and are logged.
                    if (response.MessageModelList != null)
                    {
                        foreach (ResponseJson.UpdateOrderRemarks.MessageModel_Class item in response.MessageModelList)
                        {
                            var csvRecord = new Csv.Out.UpdateOrderSenderMessageCsv();
                            csvRecord.orderNumber = item.orderNumber;
                            csvRecord.messageType = item.messageType;
                            csvRecord.messageCode = item.messageCode;
                            csvRecord.message = item.message;
                            storeResponseMessages[record.Key].Add(csvRecord);

                            if (item.messageType == "ERROR" || item.messageType == "WARN")
                            {
                                this._isError = true;
                                log.LogWrite(record.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "エラーあり[" + item.messageType + "][OrderNumber]" + item.orderNumber + "[Code]" + item.messageCode + "[Message]" + item.message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 出力
        /// </summary>
        public void ExportMessageCsv()
        {
            // Empty store lists produce no output.
            foreach (var item in storeResponseMessages)
            {
                if (item.Value.Count > 0)
                {
                    // Appends to the shared output file, reopening it per store.
                    using (var sw = new StreamWriter(localConfig.DataDirectory + "\\" + OUT.UpdateOrderSenderMessage, true, OUT.enc))
                    using (var csv = new CsvWriter(sw))
                    {
                        // Headerless and fully quoted, matching the other exports.
                        csv.Configuration.HasHeaderRecord = false;
                        //Mapクラスを登録
                        csv.Configuration.RegisterClassMap<Csv.Out.UpdateOrderSenderMessageCsvMap>();
                        csv.Configuration.QuoteAllFields = true;
                        //出力
                        csv.WriteRecords(item.Value);
                    }
                    // One log line per store written.
                    log.LogWrite(item.Key, this, System.Reflection.MethodInfo.GetCurrentMethod(), "備考情報更新_MessageModelList出力", "", OUT.UpdateOrderSenderMessage);
                }
            }
        }
    }
}
