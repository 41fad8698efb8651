/*
 * Reconciles shipping rows from an input CSV against the shipping data currently registered for
 * each order, submits the resulting updates per store, and writes the per-store outcomes to output
 * CSVs. ImportCsv reads the file and groups order numbers by their first six characters, which
 * serve as the store ID. It fetches current packages and shipping entries through getOrder, pairs
 * input rows with current rows per order and basket, and hands the merged rows to the converter.
 * executes sends the converter's per-store requests, collects API messages, sets isError on errors
 * or warnings, then fetches the orders again to record their resulting shipping state. ExportCsv
 * appends the collected results and messages to two output files, so the three public methods are
 * meant to run in that order on one instance, sharing the converter and the per-store
 * dictionaries.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using CsvHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;

namespace RakutenPayLib
{
    public class UpdateOrderShipping
    {
        /// <summary>
        /// Collects the merged rows from ImportCsv through AddRow and later yields them in
        /// executes, grouped by store, as request dictionaries.
        /// </summary>
        private CsvJsonConverter.UpdateOrderShipping converter;

        /// <summary>
        /// Store ID to credential maps supplied by the caller; storeSecrets is indexed with every
        /// key found in storeKeys, so it needs an entry for each of them or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, string> storeKeys = null;
        private Dictionary<string, string> storeSecrets = null;
        /// <summary>
        /// Per-store outputs keyed by the same IDs as storeKeys; the constructor pre-creates an
        /// empty list for every store, so executes can index them directly for any store it has
        /// credentials for, and ExportCsv skips stores whose lists stay empty.
        /// </summary>
        private Dictionary<string, List<Csv.Out.UpdateOrderShippingMessageCsv>> storeResponseMessages = null;
        private Dictionary<string, List<Csv.Out.UpdateOrderShippingCsv>> storeResult = null;
        private LocalConfig.RpaySetting localConfig;
        private Rpay_Log log;
        /// <summary>
        /// Escaped JSON snapshots set only in ImportCsv when current shipping rows outnumber input
        /// rows; each occurrence overwrites the previous value, and they serve only to build log
        /// text.
        /// </summary>
        private String targetNowCsvLog;
        private String targetNowOrderLog;
        /// <summary>
        /// Starts false and is only set to true in executes, on a Results error or an ERROR or WARN
        /// message; no method resets it.
        /// </summary>
        private bool _isError;

        public bool isError { get { return _isError; } }

        public UpdateOrderShipping(LocalConfig.RpaySetting localConfig, Dictionary<string, string> storeKeys, Dictionary<string, string> storeSecrets, Rpay_Log log)
        {
            this.localConfig = localConfig;
            this.converter = new CsvJsonConverter.UpdateOrderShipping();
            this.storeKeys = storeKeys;
            this.storeSecrets = storeSecrets;
            this.storeResponseMessages = new Dictionary<string, List<Csv.Out.UpdateOrderShippingMessageCsv>>();
            this.storeResult = new Dictionary<string, List<Csv.Out.UpdateOrderShippingCsv>>();
            // Only keys from storeKeys get lists, and every later indexing of these dictionaries
            // sits behind a storeKeys.ContainsKey check or follows from one.
            foreach (KeyValuePair<string, string> pair in storeKeys)
            {
                this.storeResponseMessages[pair.Key] = new List<Csv.Out.UpdateOrderShippingMessageCsv>();
                this.storeResult[pair.Key] = new List<Csv.Out.UpdateOrderShippingCsv>();
            }
            this.log = log;
            this._isError = false;
        }

        public void ImportCsv()
        {
            // CsvData keeps the raw input rows; inTarget maps the six-character store prefix to
            // order numbers, one entry per row so repeats are possible; targetOrder holds each
            // order number once and later drives the merge loop.
            var CsvData = new List<Csv.In.UpdateOrderShippingCsv>();
            var inTarget = new Dictionary<string, List<string>>();
            var targetOrder = new List<string>();
            int count = 0;

            using (var sr = new StreamReader(localConfig.DataDirectory + "\\" + IF.IN.UpdateOrderShipping, IF.IN.enc))
            using (var csv = new CsvReader(sr))
            {
                //CSVのヘッダレコードを使用する
                csv.Configuration.HasHeaderRecord = true;
                //ヘッダー行が存在することを確認した後のアクションを設定
                csv.Configuration.HeaderValidated = null;
                //コンバーター設定
                csv.Configuration.RegisterClassMap<Csv.In.UpdateOrderShippingMap>();

                // Read CSV data and convert to List.
                CsvData = csv.GetRecords<Csv.In.UpdateOrderShippingCsv>().ToList();
                foreach (var record in CsvData)
                {
                    // Keeps first-appearance order, which later sets the order in which orders are
                    // merged and handed to the converter.
                    if (!targetOrder.Contains(record.OrderNumber)){
                        targetOrder.Add(record.OrderNumber);
                    }

                    // The first six characters of the order number are the store ID matched
                    // against storeKeys; an order number shorter than six characters makes
                    // Substring throw ArgumentOutOfRangeException.
                    string key = record.OrderNumber.Substring(0, 6);
                    if (!inTarget.ContainsKey(key))
                    {
                        inTarget[key] = new List<string>();
                    }
                    inTarget[key].Add(record.OrderNumber);
                    // count is the number of CSV records, not of distinct orders.
                    count++;
                }
            }

            // インポートログ出力
            log.LogWrite("", this, MethodBase.GetCurrentMethod(), "CSVインポート[" + count + "]");

            //--------
            // 状態取得
            //--------
            var updateShippings = new List<Csv.In.UpdateOrderShippingCsv>();
            // For each store prefix, fetch the orders' current packages and shipping entries and
            // flatten them into rows in updateShippings; prefixes without credentials are only
            // logged, so their orders get no current rows and the merge below skips them.
            foreach (KeyValuePair<string, List<string>> pair in inTarget)
            {
                log.LogWrite(pair.Key, this, MethodBase.GetCurrentMethod(), "対象注文取得リクエスト[" + pair.Value.Count + "]");
                if (storeKeys.ContainsKey(pair.Key))
                {
                    // Distinct is needed because inTarget holds one entry per CSV row, so an order
                    // listed on several rows would otherwise be requested repeatedly.
                    List<string> targetOrders = pair.Value.Distinct().ToList();
                    ResponseJson.getOrder response = this.getOrder(localConfig.UserId, pair.Key, storeKeys[pair.Key], storeSecrets[pair.Key], targetOrders);
                    if (response.OrderModelList != null)
                    {
                        log.LogWrite(pair.Key, this, MethodBase.GetCurrentMethod(), "対象注文取得結果[" + response.OrderModelList.Count + "]");

                        // 注文がなくなるまで繰り返し
                        foreach (var Order in response.OrderModelList)
                        {
                            // 注文梱包情報ごと
                            foreach (ResponseJson.getOrder.OrderModel_Class.PackageModel_Class PackageModel in Order.PackageModelList)
                            {
                                // A package with shipping entries yields one row per entry
                                // carrying its ShippingDetailId; a package without any still
                                // yields one row with only OrderNumber and BasketId, so that
                                // basket takes part in the merge and an input row can be copied
                                // onto it.
                                if (PackageModel.ShippingModelList.Count > 0) // 配送情報が存在する場合
                                {
                                    // 配送情報ごと
                                    foreach (ResponseJson.getOrder.OrderModel_Class.ShippingModel_Class ShippingModel in PackageModel.ShippingModelList)
                                    {
                                        RakutenPayLib.Csv.In.UpdateOrderShippingCsv row = new RakutenPayLib.Csv.In.UpdateOrderShippingCsv();
                                        row.OrderNumber = Order.orderNumber;
                                        row.BasketId = PackageModel.basketId;
                                        row.ShippingDetailId = ShippingModel.shippingDetailId;
                                        row.DeliveryCompany = ShippingModel.deliveryCompany;
                                        row.ShippingNumber = ShippingModel.shippingNumber;
                                        row.ShippingDate = ShippingModel.shippingDate;
                                        updateShippings.Add(row);
                                    }
                                }
                                else
                                {
                                    // Its ShippingDetailId stays null, unlike rows built from
                                    // existing entries.
                                    RakutenPayLib.Csv.In.UpdateOrderShippingCsv row = new RakutenPayLib.Csv.In.UpdateOrderShippingCsv();
                                    row.OrderNumber = Order.orderNumber;
                                    row.BasketId = PackageModel.basketId;
                                    updateShippings.Add(row);
                                }
                            }
                        }
                    }
                }
                else
                {
                    log.LogWrite(pair.Key, this, MethodBase.GetCurrentMethod(), "該当する店舗IDが存在しません[" + pair.Key +"]", IF.IN.UpdateOrderShipping);
                }
            }

            // 現在の配送データ
            List<Csv.In.UpdateOrderShippingCsv> nowCsvData = new List<Csv.In.UpdateOrderShippingCsv>(updateShippings.OrderBy(n => n.OrderNumber).OrderBy(n => n.BasketId));

            // 入力データ
            List<Csv.In.UpdateOrderShippingCsv> sortedCsvData = new List<Csv.In.UpdateOrderShippingCsv>(CsvData.OrderBy(n => n.OrderNumber).OrderBy(n => n.BasketId));

            // 最終的に発送完了処理に渡すデータ
            List<Csv.In.UpdateOrderShippingCsv> updateCsvData = new List<Csv.In.UpdateOrderShippingCsv>();

            //---------
            // 並び替え
            //---------
            // 注文番号単位でフィルタ
            foreach (string OrderNumber in targetOrder){

                // バスケットごとのデータ洗い出し
                foreach(string basketId in nowCsvData.FindAll(value => value.OrderNumber == OrderNumber).Select(x => x.BasketId).Distinct().ToList()) {

                    // 現在の情報
                    List<Csv.In.UpdateOrderShippingCsv> targetNowCsv = nowCsvData.FindAll(value => value.OrderNumber == OrderNumber && value.BasketId == basketId);

                    // 入力データ
                    List<Csv.In.UpdateOrderShippingCsv> targetSortedCsv = sortedCsvData.FindAll(value => value.OrderNumber == OrderNumber && value.BasketId == basketId);

                    // Baskets with no input rows are left out of the update entirely, and since
                    // only baskets found in the current data are visited, input rows for a basket
                    // the API did not return are never used. FindAll returns new lists holding the
                    // same row objects, so edits below also change the rows in nowCsvData and
                    // updateShippings.
                    if (targetSortedCsv.Count > 0)
                    {
                        // 入力データを現在の情報に入力
                        int shippingIndex = 0;
                        // Pairs current and input rows by position. Both lists come from sorts
                        // whose last key is BasketId, and LINQ's OrderBy is stable, so rows
                        // sharing an order and basket keep the order they had in the API response
                        // and in the input file respectively. Example: current entries A, B and
                        // input rows x, y give A←x and B←y.
                        for (; shippingIndex < targetNowCsv.Count && shippingIndex < targetSortedCsv.Count; shippingIndex++)
                        {
                            // コピー
                            targetNowCsv[shippingIndex].DeliveryCompany = targetSortedCsv[shippingIndex].DeliveryCompany;
                            targetNowCsv[shippingIndex].ShippingDate = targetSortedCsv[shippingIndex].ShippingDate;
                            targetNowCsv[shippingIndex].ShippingNumber = targetSortedCsv[shippingIndex].ShippingNumber;
                            // Marking "0" keeps the entry; ShippingDetailId is not copied, so each
                            // updated row still carries the ID of the existing entry it was paired
                            // with.
                            targetNowCsv[shippingIndex].ShippingDeleteFlag = "0";
                        }

                        //------------------------
                        // 件数が異なる場合
                        //------------------------
                        if (targetNowCsv.Count != targetSortedCsv.Count)
                        {
                            // 入力データの方が多い場合
                            if (shippingIndex == targetNowCsv.Count)
                            {
                                // Reached only when input has more rows; the extra input rows are
                                // appended as they are, with whatever ShippingDetailId and
                                // ShippingDeleteFlag the CSV gave them. Example: current A with
                                // input x, y, z gives A←x, then y and z added. Afterwards
                                // shippingIndex equals both counts, so the next branch is skipped.
                                do
                                {
                                    targetNowCsv.Add(targetSortedCsv[shippingIndex++]);
                                }
                                while (shippingIndex < targetSortedCsv.Count);
                            }

                            // 配送データの方が多い場合
                            if (shippingIndex == targetSortedCsv.Count && targetNowCsv.Count > shippingIndex) 
                            {
                                // Current rows outnumber input rows. Before flagging, the whole
                                // updateShippings list and this basket's rows are logged as JSON
                                // with escaped quotes, each wrapped in the text of a C# statement
                                // that deserializes it back into a List<UpdateOrderShippingCsv>.
                                string key = OrderNumber.Substring(0, 6);
                                targetNowOrderLog = JsonConvert.SerializeObject(updateShippings).Replace("\"", "\\\"");
                                string logText = "now = JsonConvert.DeserializeObject<List<Csv.In.UpdateOrderShippingCsv>>(\"" + targetNowOrderLog + "\");";
                                log.LogWrite(key, this, MethodBase.GetCurrentMethod(), logText);

                                targetNowCsvLog = JsonConvert.SerializeObject(targetNowCsv).Replace("\"", "\\\"");
                                string logText2 = "targetNowCsv = JsonConvert.DeserializeObject<List<Csv.In.UpdateOrderShippingCsv>>(\"" + targetNowCsvLog + "\");";
                                log.LogWrite(key, this, MethodBase.GetCurrentMethod(), logText2);

                                // Every current row past the last input row is flagged "1" for
                                // deletion. Example: current A, B, C with input x gives A←x with
                                // "0", and B and C flagged "1".
                                do
                                {
                                    targetNowCsv[shippingIndex++].ShippingDeleteFlag = "1";
                                }
                                while(shippingIndex < targetNowCsv.Count);
                            }
                        }
                        // Drops rows that are flagged "1" yet have no ShippingDetailId, such as
                        // appended input rows marked "1" in the CSV, because such a row names no
                        // registered shipping entry; rows with an ID and flag "1" stay as
                        // deletions.
                        targetNowCsv.RemoveAll(value => value.ShippingDetailId == null && value.ShippingDeleteFlag == "1");

                        // 更新対象に追加
                        updateCsvData.AddRange(targetNowCsv);
                    }
                }
            }

            // 出力結果を設定
            count = 0;
            // Merged rows reach the converter in targetOrder order, basket by basket; the logged
            // count is the number of rows after merging and can differ from the raw record count.
            foreach (Csv.In.UpdateOrderShippingCsv value in updateCsvData)
            {
                converter.AddRow(value);
                count++;
            }
            log.LogWrite("", this, MethodBase.GetCurrentMethod(), "CSVインポート(変換後)[" + count + "]");
        }

        /// <summary>
        /// Sends every request the converter built, store by store; a store without credentials
        /// only gets a log line per request. Orders whose request was sent, whether or not it
        /// reported an error, are then re-fetched to record their shipping state in storeResult.
        /// Must run after ImportCsv, since the converter is only filled there.
        /// </summary>
        public void executes()
        {
            foreach (KeyValuePair<string, List<Dictionary<string, object>>> pair in converter.getAllStoreRequests())
            {
                List<string> orderList = new List<string>();
                foreach (Dictionary<string, object> request in pair.Value)
                {
                    ResponseJson.UpdateOrderShipping apiResult = new ResponseJson.UpdateOrderShipping();
                    String logJson = "";
                    if (storeKeys.ContainsKey(pair.Key))
                    {
                        // request must carry an "orderNumber" entry holding a string, since it is
                        // read back below with a cast that throws otherwise.
                        apiResult = Library.execute<RakutenPayLib.ResponseJson.UpdateOrderShipping>(ApiEndpoint.updateOrderShipping, request, storeKeys[pair.Key], storeSecrets[pair.Key], ref logJson, log);

                        if (apiResult.Results != null)
                        {
                            // A non-null Results is handled as a request-level error: one ERROR
                            // row with the order number and no ShippingDetailId, plus isError set.
                            log.LogWrite(pair.Key, this, MethodBase.GetCurrentMethod(), "Resultsエラー[ErrorCode]" + apiResult.Results.errorCode + "[Message]" + apiResult.Results.message);
                            RakutenPayLib.Csv.Out.UpdateOrderShippingMessageCsv res = new Csv.Out.UpdateOrderShippingMessageCsv();
                            res.orderNumber = (string)request["orderNumber"];
                            res.messageType = "ERROR";
                            res.messageCode = apiResult.Results.errorCode;
                            res.message = apiResult.Results.message;
                            storeResponseMessages[pair.Key].Add(res);
                            _isError = true;
                        }

                        if (apiResult.MessageModelList != null)
                        {
                            // Every message is kept for export whatever its type; only ERROR and
                            // WARN set isError and are logged.
                            foreach (var Message in apiResult.MessageModelList)
                            {
                                RakutenPayLib.Csv.Out.UpdateOrderShippingMessageCsv res = new Csv.Out.UpdateOrderShippingMessageCsv();
                                res.orderNumber = (string)request["orderNumber"];
                                res.shippingDetailId = Message.shippingDetailId;
                                res.messageType = Message.messageType;
                                res.messageCode = Message.messageCode;
                                res.message = Message.message;
                                res.dataNumber = Message.dataNumber;
                                storeResponseMessages[pair.Key].Add(res);
                                if (Message.messageType == "ERROR" || Message.messageType == "WARN") {
                                    _isError = true;
                                    log.LogWrite(pair.Key, this, MethodBase.GetCurrentMethod(), "エラーあり[" + Message.messageType + "][OrderNumber]" + request["orderNumber"] + "[ShippingDetailId]" + Message.shippingDetailId + "[Code]" + Message.messageCode + "[Message]" + Message.message);
                                }
                            }
                        }
                        // The order is queued for re-fetch even after an error, so the result file
                        // shows its state after the attempt.
                        orderList.Add((string)request["orderNumber"]);
                    }
                    else
                    {
                        log.LogWrite(pair.Key, this, MethodBase.GetCurrentMethod(), "該当する店舗IDが存在しません[" + pair.Key + "]", IF.IN.UpdateOrderShipping);
                    }
                }

                // 店舗ごとに状態取得しに行く
                if (orderList.Count > 0)
                {
                    //--------
                    // 状態取得
                    //--------
                    log.LogWrite(pair.Key, this, MethodBase.GetCurrentMethod(), "対象注文取得リクエスト[" + orderList.Count + "]");
                    // storeKeys[pair.Key] cannot fail here because orderList only gets entries
                    // when the key exists; the same holds for storeResult[pair.Key], which the
                    // constructor pre-created.
                    ResponseJson.getOrder response = this.getOrder(localConfig.UserId, pair.Key, storeKeys[pair.Key], storeSecrets[pair.Key], orderList);
                    if (response.OrderModelList != null)
                    {
                        log.LogWrite(pair.Key, this, MethodBase.GetCurrentMethod(), "対象注文取得結果[" + response.OrderModelList.Count + "]");

                        // 注文がなくなるまで繰り返し
                        foreach (var Order in response.OrderModelList)
                        {
                            // 注文梱包情報ごと
                            if (Order.PackageModelList != null)
                            {
                                // Unlike ImportCsv, packages and shipping lists are null-checked
                                // here, and a package without shipping entries adds no result row.
                                foreach (ResponseJson.getOrder.OrderModel_Class.PackageModel_Class PackageModel in Order.PackageModelList)
                                {
                                    // 配送情報ごと
                                    if (PackageModel.ShippingModelList != null)
                                    {
                                        foreach (ResponseJson.getOrder.OrderModel_Class.ShippingModel_Class ShippingModel in PackageModel.ShippingModelList)
                                        {
                                            RakutenPayLib.Csv.Out.UpdateOrderShippingCsv res = new RakutenPayLib.Csv.Out.UpdateOrderShippingCsv();
                                            res.OrderNumber = Order.orderNumber;
                                            res.BasketId = PackageModel.basketId;
                                            res.ShippingDetailId = ShippingModel.shippingDetailId;
                                            res.DeliveryCompany = ShippingModel.deliveryCompany;
                                            res.ShippingNumber = ShippingModel.shippingNumber;
                                            res.ShippingDate = ShippingModel.shippingDate;
                                            storeResult[pair.Key].Add(res);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the given orders with their package and shipping models, merging every chunk's
        /// OrderModelList and MessageModelList into one response. Both lists start empty, so a call
        /// with no order numbers returns empty lists rather than null, and the callers' null checks
        /// pass.
        /// </summary>
        private ResponseJson.getOrder getOrder(string UserId, string StoreId, string LicenseKey, string ServiceSecret, List<string> orderNumberList)
        {
            ResponseJson.getOrder res = new ResponseJson.getOrder();
            res.MessageModelList = new List<ResponseJson.getOrder.MessageModel_Class>();
            res.OrderModelList = new List<ResponseJson.getOrder.OrderModel_Class>();

            // 100件ずつ分割して処理
            foreach (var chunk in Library.Chunk<string>(orderNumberList, 100).ToList())
            {
                // Each chunk from Library.Chunk with size argument 100 gets its own GetOrder
                // client with the same credentials and its own getShippingModel call.
                RakutenPayLib.GetOrder GetOrder = new RakutenPayLib.GetOrder(UserId, StoreId, LicenseKey, ServiceSecret, log);
                RakutenPayLib.RequestJson.getOrder param = new RakutenPayLib.RequestJson.getOrder();
                param.orderNumberList = chunk.ToList();
                var partialRes = GetOrder.getShippingModel(param);
                // Chunks are appended in the order Library.Chunk yields them, so results follow
                // that chunk order.
                res.OrderModelList.AddRange(partialRes.OrderModelList);
                res.MessageModelList.AddRange(partialRes.MessageModelList);
            }
            return res;
        }

        /// <summary>
        /// Writes the results and messages gathered by executes; stores are written in the
        /// dictionaries' enumeration order, each store's rows as one block. The lists are not
        /// cleared, so a second call appends the same rows again.
        /// </summary>
        public void ExportCsv()
        {
            // Stores whose re-fetch returned no shipping entries have an empty list and add
            // nothing to the file.
            foreach (KeyValuePair<string, List<Csv.Out.UpdateOrderShippingCsv>> pair in storeResult)
            {
                // 処理結果がある場合のみ出力
                if (pair.Value.Count > 0)
                {
                    // The file is opened in append mode and the same file is shared by all stores.
                    // Only a new, empty file gets the header row, and earlier file contents are
                    // kept.
                    using (StreamWriter sw = new StreamWriter(localConfig.DataDirectory + "\\" + IF.OUT.UpdateOrderShipping, true, IF.OUT.enc))
                    using (CsvWriter csv = new CsvWriter(sw))
                    {
                        //CSVのヘッダレコードを使用する
                        csv.Configuration.HasHeaderRecord = sw.BaseStream.Length == 0;
                        //コンバーター設定
                        csv.Configuration.RegisterClassMap<Csv.Out.UpdateOrderShippingMap>();
                        //クォートオン
                        csv.Configuration.QuoteAllFields = true;

                        csv.WriteRecords(pair.Value);
                    }
                    log.LogWrite(pair.Key, this, MethodBase.GetCurrentMethod(), "発送完了報告_Result出力[" + pair.Value.Count + "]");
                }
            }

            // Message rows include every collected message type plus the ERROR rows built from
            // Results errors.
            foreach (KeyValuePair<string, List<Csv.Out.UpdateOrderShippingMessageCsv>> pair in storeResponseMessages)
            {
                if (pair.Value.Count > 0)
                {
                    // Same append behaviour as the result file: the header only in a new file, then
                    // the message rows of each store that has messages.
                    using (StreamWriter sw = new StreamWriter(localConfig.DataDirectory + "\\" + IF.OUT.UpdateOrderShippingMessage, true, IF.OUT.enc))
                    using (CsvWriter csv = new CsvWriter(sw))
                    {
                        //CSVのヘッダレコードを使用する
                        csv.Configuration.HasHeaderRecord = sw.BaseStream.Length == 0;
                        //コンバーター設定
                        csv.Configuration.RegisterClassMap<Csv.Out.UpdateOrderShippingMessageCsvMap>();
                        //クォートオン
                        csv.Configuration.QuoteAllFields = true;

                        csv.WriteRecords(pair.Value);
                    }
                    // The logged count is the number of message rows this store added to the
                    // shared file.
                    log.LogWrite(pair.Key, this, MethodBase.GetCurrentMethod(), "発送完了報告_MessageModelList出力[" + pair.Value.Count + "]");
                }
            }
        }
    }
}
