/*
 * Reads order numbers from an input CSV, sends them to the order API in batches of up to 100 per
 * store, and can also query the payment API for each order. The results and any error or warning
 * messages are written to two output CSVs. The class is used in three steps. ImportCsv fills
 * InOrderNumber, execute fills storeStatusCsvs and storeReponseMessage from it, and ExportCsv
 * appends those lists to files. Called out of order, the later steps find empty lists and write
 * nothing. Orders are matched to a store by the first six characters of the order number. Only
 * prefixes that are keys of the stores dictionary given to the constructor are processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CsvHelper;
using System.IO;
using MetroFramework.Controls;
using System.Security.Cryptography;
using System.Net.Http;
using static RakutenPayLib.Csv.Out;
using static RakutenPayLib.ServerConfig.JsonGetRpayUserInfoResult;
using RestSharp;
using System.Reflection;

namespace RakutenPayLib
{
    /// <summary>
    /// Holds per-store state for one status run; isError reports whether any ERROR or WARN message
    /// was recorded during execute.
    /// </summary>
    public class GetStatus
    {
        LocalConfig.RpaySetting localConfig;
        Dictionary<string, RpayStore> stores;
        /// <summary>
        /// Store key to the order numbers read for that store, in CSV order; duplicates in the CSV
        /// are kept and requested again.
        /// </summary>
        Dictionary<string, List<string>> InOrderNumber;
        /// <summary>
        /// Store key to the result rows built by execute and written by ExportCsv.
        /// </summary>
        Dictionary<string, List<GetStatusCsv>> storeStatusCsvs;
        /// <summary>
        /// Store key to the message rows built by execute and written to the message CSV.
        /// </summary>
        Dictionary<string, List<GetStatusMessageCsv>> storeReponseMessage;

        Rpay_Log log;

        /// <summary>
        /// Set only in execute and never cleared, so a second execute on the same instance cannot
        /// turn it back to false.
        /// </summary>
        bool _isError;
        public bool isError { get { return _isError; } }

        /* 呼出元の処理結果表示用 */

        // コンストラクタ
        public GetStatus(LocalConfig.RpaySetting localConfig, Dictionary<string, RpayStore> stores, Rpay_Log log) {
            this.localConfig = localConfig;
            this.stores = stores;

            InOrderNumber = new Dictionary<string, List<string>>();
            storeStatusCsvs = new Dictionary<string, List<GetStatusCsv>>();
            storeReponseMessage = new Dictionary<string, List<GetStatusMessageCsv>>();

            // Every store gets an empty list up front. ImportCsv's ContainsKey check therefore
            // doubles as store validation, and execute and ExportCsv can index by store key
            // without checks.
            foreach (var store in stores)
            {
                InOrderNumber[store.Key] = new List<string>();
                storeStatusCsvs[store.Key] = new List<GetStatusCsv>();
                storeReponseMessage[store.Key] = new List<GetStatusMessageCsv>();
            }

            this.log = log;
        }

        // ① CSVインポート処理
        public void ImportCsv()
        {
            int readCount = 0;
            // The input path is DataDirectory plus a backslash plus the fixed input file name,
            // read with the configured input encoding.
            using (StreamReader r = new StreamReader(localConfig.DataDirectory + "\\" + IF.IN.GetStatus, IF.IN.enc))
            using (var csv = new CsvReader(r))
            {
                csv.Configuration.HasHeaderRecord = true;
                // A null HeaderValidated turns off CsvHelper's header check, so missing or extra
                // header columns do not throw.
                csv.Configuration.HeaderValidated = null;
                csv.Configuration.RegisterClassMap<Csv.In.GetStatusMap>();
                foreach (var line in csv.GetRecords<Csv.In.GetStatusCsv>())
                {
                    // Counts every record read, including ones rejected below for an unknown store
                    // prefix.
                    readCount++;
                    // The store key is the first six characters of the order number, so
                    // "123456-0000001" goes to store "123456". An order number shorter than six
                    // characters makes Substring throw and stops the import.
                    if (InOrderNumber.ContainsKey(line.OrderNumber.Substring(0, 6)))
                    {
                        InOrderNumber[line.OrderNumber.Substring(0, 6)].Add(line.OrderNumber);
                    }
                    else
                    {
                        // Orders with an unknown prefix are only logged with an empty store ID and
                        // are left out of every later step.
                        log.LogWrite("", this, MethodBase.GetCurrentMethod(), "該当する店舗IDが存在しません" + "[" + line.OrderNumber.Substring(0, 6) + "]", IF.IN.GetStatus);
                    }
                }
            }

            log.LogWrite("", this, MethodBase.GetCurrentMethod(), "CSVインポート" + "[" + readCount + "]", IF.IN.GetStatus);
        }


        public void execute()
        {
            // ③ＡＰＩ呼出処理
            foreach (var store in InOrderNumber)
            {
                var storeId = store.Key;
                // Batches are taken in steps of callCount. For 250 orders, i=0 takes
                // GetRange(0,100), i=1 takes GetRange(100,100), i=2 takes GetRange(200,50), and
                // i=3 stops because 300 is not below 250.
                int callCount = 100;
                for (int i = 0; i * callCount < store.Value.Count; i++)
                {
                    int remainCount = store.Value.Count - callCount * i;
                    List<string> targetOrders = new List<string>();
                    if (remainCount > callCount)
                    {
                        targetOrders = store.Value.GetRange(i * callCount, callCount);
                    }
                    else
                    {
                        targetOrders = store.Value.GetRange(i * callCount, remainCount);
                    }


                    // A new GetOrder client is built for each batch from the store's license key
                    // and service secret.
                    GetOrder getOrder = new GetOrder(localConfig.UserId, storeId, stores[storeId].LicenseKey, stores[storeId].ServiceSecret, log);

                    IRestResponse response;
                    // Whether requestPrice is copied into the rows is fetched from the server for
                    // every batch. A failed call is only logged, and the flag returned by the call
                    // is used anyway.
                    bool isAllowRequestPrice = false;
                    (response, isAllowRequestPrice) = ServerConfig.GetStatusRequestPrice(localConfig.UserId, storeId);
                    if (!response.IsSuccessful)
                    {
                        log.ErrorWrite("", this, MethodBase.GetCurrentMethod(), "[StatusCode]" + response.StatusCode + "[Message]" + response.ErrorMessage);
                    }


                    // When this server flag is true, the payment lookup is skipped and each order
                    // gives one row with order-level fields only. A failed call is only logged
                    // here too.
                    bool skipGetPayment = false;
                    (response, skipGetPayment) = ServerConfig.SkipGetPayment(localConfig.UserId, storeId);
                    if (!response.IsSuccessful)
                    {
                        log.ErrorWrite("", this, MethodBase.GetCurrentMethod(), "[StatusCode]" + response.StatusCode + "[Message]" + response.ErrorMessage);
                    }

                    var statusJson = new RequestJson.getOrder();
                    statusJson.orderNumberList = targetOrders;
                    // One getStatus request covers the whole batch; its MessageModelList later
                    // collects messages from both the order and the payment lookups.
                    var resultJson = getOrder.getStatus(statusJson);
                    if (resultJson.OrderModelList != null)
                    {
                        foreach (var result in resultJson.OrderModelList)
                        {
                            // Bank transfer and two prepaid methods. Orders paid this way are left
                            // out unless the store has AllPaymentMethod set.
                            var canPaySettlementMethod = new List<string>() { "銀行振込", "セブンイレブン（前払）", "ローソン、郵便局ATM等（前払）" };
                            if (stores[storeId].AllPaymentMethod || !canPaySettlementMethod.Contains(result.SettlementModel.settlementMethod))
                            {
                                // 決済方法が銀行振込以外の支払い可な注文
                                GetStatusCsv csv = new GetStatusCsv();
                                csv.OrderNumber = result.orderNumber;
                                csv.orderProgress = result.orderProgress;
                                csv.settlementMethod = result.SettlementModel.settlementMethod;
                                csv.paymentCharge = result.paymentCharge;
                                // If requestPrice is not allowed, the field keeps its default
                                // value in the row.
                                if (isAllowRequestPrice)
                                {
                                    csv.requestPrice = result.requestPrice;
                                }


                                if (skipGetPayment)
                                {
                                    storeStatusCsvs[storeId].Add(csv);
                                }
                                else
                                {
                                    // 決済取引照会
                                    GetPayment getPayment = new GetPayment(localConfig.UserId, storeId, stores[storeId].LicenseKey, stores[storeId].ServiceSecret);
                                    // The payment lookup is made once per order, not per batch, so
                                    // a batch of 100 orders can mean up to 100 extra requests.
                                    var paymentJson = getPayment.execute(result.orderNumber);

                                    // A non-null Results means the payment call failed. One ERROR
                                    // message prefixed "getPayment_" is queued for this order, and
                                    // no result row is written for it.
                                    if (paymentJson.Results != null)
                                    {
                                        var messageModel = new ResponseJson.getOrder.MessageModel_Class();
                                        messageModel.orderNumber = result.orderNumber;
                                        messageModel.messageType = "ERROR";
                                        messageModel.messageCode = paymentJson.Results.errorCode;
                                        messageModel.message = "getPayment_" + paymentJson.Results.message;
                                        // The message list is created lazily because the order
                                        // response may not have one.
                                        if (resultJson.MessageModelList == null)
                                        {
                                            resultJson.MessageModelList = new List<ResponseJson.getOrder.MessageModel_Class>();
                                        }
                                        resultJson.MessageModelList.Add(messageModel);                                        
                                    }
                                    else
                                    {
                                        // メッセージモデルリストの出力
                                        if (paymentJson.MessageModeLList != null)
                                        {
                                            foreach (var message in paymentJson.MessageModeLList)
                                            {
                                                // Payment messages whose code contains "_INFO_001"
                                                // become ERROR. Only ERROR and WARN messages are
                                                // copied into the order message list; other types
                                                // are dropped. The prefix is written into the
                                                // payment response object itself.
                                                if (message.messageCode.Contains("_INFO_001"))
                                                {
                                                    message.messageType = "ERROR";
                                                }
                                                if (message.messageType == "ERROR" || message.messageType == "WARN")
                                                {
                                                    message.message = "getPayment_" + message.message;
                                                    var messageModel = new ResponseJson.getOrder.MessageModel_Class()
                                                    {
                                                        messageCode = message.messageCode,
                                                        messageType = message.messageType,
                                                        message = message.message,
                                                        orderNumber = message.orderNumber
                                                    };
                                                    if (resultJson.MessageModelList == null)
                                                    {
                                                        resultJson.MessageModelList = new List<ResponseJson.getOrder.MessageModel_Class>();
                                                    }
                                                    resultJson.MessageModelList.Add(messageModel);
                                                }
                                            }
                                        }


                                        // 決済取引情報
                                        if (paymentJson.OrderModel != null)
                                        {
                                            // One row is written per payment model, each a fresh
                                            // object with the order-level fields copied again; the
                                            // row built before the payment lookup is not used in
                                            // this branch.
                                            foreach (var PaymentModelClass in paymentJson.OrderModel.PaymentModelList)
                                            {


                                                csv = new GetStatusCsv();
                                                csv.OrderNumber = result.orderNumber;
                                                csv.orderProgress = result.orderProgress;
                                                csv.settlementMethod = result.SettlementModel.settlementMethod;
                                                csv.paymentCharge = result.paymentCharge;
                                                if (isAllowRequestPrice)
                                                {
                                                    csv.requestPrice = result.requestPrice;
                                                }
                                                csv.orderPaymentNumber = PaymentModelClass.orderPaymentNumber;
                                                csv.paymentMethod = PaymentModelClass.paymentMethod;
                                                csv.paymentAmount = PaymentModelClass.paymentAmount;
                                                csv.paymentStatus = PaymentModelClass.paymentStatus;
                                                csv.paymentProcReqDatetime = PaymentModelClass.paymentProcReqDatetime;
                                                csv.paymentProcNgDateTime = PaymentModelClass.paymentProcNgDatetime;
                                                csv.paymentProcCmplDatetime = PaymentModelClass.paymentProcCmplDatetime;
                                                csv.paymentProcCancelNgDate = PaymentModelClass.paymentProcCancelNgDate;
                                                csv.paymentProcCancelCmplDatetime = PaymentModelClass.paymentProcCancelCmplDatetime;
                                                csv.paymentReqDatetime = PaymentModelClass.paymentReqDatetime;
                                                csv.paymentNgDatetime = PaymentModelClass.paymentNgDatetime;
                                                csv.paymentFixDatetime = PaymentModelClass.paymentFixDatetime;
                                                csv.paymentCancelNgDatetime = PaymentModelClass.paymentCancelNgDatetime;
                                                csv.paymentCancelCmplDatetime = PaymentModelClass.paymentCancelCmplDatetime;
                                                csv.paymentCancelFixDatetime = PaymentModelClass.paymentCancelFixDatetime;
                                                csv.payExpectDate = PaymentModelClass.payExpectDate;
                                                csv.minusPayExpectDate = PaymentModelClass.minusPayExpectDate;
                                                // Missing nested models are replaced with empty
                                                // instances on the response object. Their properties
                                                // then read as defaults instead of throwing, and
                                                // every row has the same columns.
                                                if (PaymentModelClass.paymentOrganizationLinkageNumberList == null)
                                                {
                                                    PaymentModelClass.paymentOrganizationLinkageNumberList = new List<string>();
                                                }
                                                // Several linkage numbers go into one cell,
                                                // separated by CRLF. ExportCsv quotes every field,
                                                // so the cell stays one field.
                                                csv.paymentOrganizationLinkageNumberList = string.Join("\r\n", PaymentModelClass.paymentOrganizationLinkageNumberList);
                                                // paymentCardModel
                                                if (PaymentModelClass.PaymentCardModel == null)
                                                {
                                                    PaymentModelClass.PaymentCardModel = new ResponseJson.getPayment.OrderModel_Class.PaymentModel_Class.PaymentCardModel_Class();
                                                }
                                                csv.cardName = PaymentModelClass.PaymentCardModel.cardName;
                                                csv.cardYm = PaymentModelClass.PaymentCardModel.cardYm;
                                                csv.cardOwner = PaymentModelClass.PaymentCardModel.cardOwner;
                                                csv.cardNumber = PaymentModelClass.PaymentCardModel.cardNumber;
                                                csv.cardPayType = PaymentModelClass.PaymentCardModel.cardPayType;
                                                csv.cardInstallmentDesc = PaymentModelClass.PaymentCardModel.cardInstallmentDesc;
                                                // paymentMultiModel
                                                if (PaymentModelClass.PaymentMultiModel == null)
                                                {
                                                    PaymentModelClass.PaymentMultiModel = new ResponseJson.getPayment.OrderModel_Class.PaymentModel_Class.PaymentMultiModel_Class();
                                                }
                                                csv.eventDatetime = PaymentModelClass.PaymentMultiModel.eventDatetime;
                                                csv.rcvgNumber = PaymentModelClass.PaymentMultiModel.rcvgNumber;
                                                csv.payInfoUrl = PaymentModelClass.PaymentMultiModel.payInfoUrl;
                                                // paymentBankModel
                                                if (PaymentModelClass.PaymentBankModel == null)
                                                {
                                                    PaymentModelClass.PaymentBankModel = new ResponseJson.getPayment.OrderModel_Class.PaymentModel_Class.PaymentBankModel_Class();
                                                }
                                                csv.transferDate = PaymentModelClass.PaymentBankModel.transferDate;
                                                csv.transferNameKana = PaymentModelClass.PaymentBankModel.transferNameKana;
                                                // refundModelList
                                                if (PaymentModelClass.RefundModelList == null)
                                                {
                                                    PaymentModelClass.RefundModelList = new List<ResponseJson.getPayment.OrderModel_Class.PaymentModel_Class.RefundModel_Class>();
                                                }
                                                // An empty refund list gets one blank entry so the
                                                // loop runs once and the refund columns are filled
                                                // with defaults.
                                                if (PaymentModelClass.RefundModelList.Count == 0)
                                                {
                                                    PaymentModelClass.RefundModelList.Add(new ResponseJson.getPayment.OrderModel_Class.PaymentModel_Class.RefundModel_Class());
                                                }
                                                // Each pass writes to the same row fields, so with
                                                // several refunds only the last refund model's
                                                // values stay in the row.
                                                foreach (var RefundModel_Class in PaymentModelClass.RefundModelList)
                                                {
                                                    csv.refund_paymentAmount = RefundModel_Class.paymentAmount;
                                                    csv.refund_paymentStatus = RefundModel_Class.paymentStatus;
                                                    csv.refund_paymentProcCmplDatetime = RefundModel_Class.paymentProcCmplDatetime;
                                                    csv.refund_paymentReqDatetime = RefundModel_Class.paymentReqDatetime;
                                                    csv.refund_paymentFixDatetime = RefundModel_Class.paymentFixDatetime;
                                                    csv.refund_payExpectDate = RefundModel_Class.payExpectDate;
                                                }
                                                storeStatusCsvs[storeId].Add(csv);
                                            }
                                        }
                                        else
                                        {
                                            // If there was no payment error and no OrderModel, the
                                            // order-level row built before the lookup is written.
                                            storeStatusCsvs[storeId].Add(csv);
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // 決済方法が銀行振込のため出力なし
                                log.LogWrite(storeId, this, MethodBase.GetCurrentMethod(), "決済方法により除外" + "[" + "注文番号" + "]" + result.orderNumber + "[" + "決済方法" + "]" + result.SettlementModel.settlementMethod, IF.IN.GetStatus);
                            }
                        }
                    }


                    // A batch-level error from getOrder is spread into one ERROR message per
                    // requested order, all with the same code and text. These follow any payment
                    // messages already in the list.
                    if (resultJson.Results != null)
                    {
                        // エラーレスポンス 注文情報
                        foreach (var orderNumber in statusJson.orderNumberList)
                        {
                            var messageModel = new ResponseJson.getOrder.MessageModel_Class();
                            messageModel.orderNumber = orderNumber;
                            messageModel.messageType = "ERROR";
                            messageModel.messageCode = resultJson.Results.errorCode;
                            messageModel.message = resultJson.Results.message;
                            if (resultJson.MessageModelList == null)
                            {
                                resultJson.MessageModelList = new List<ResponseJson.getOrder.MessageModel_Class>();
                            }
                            resultJson.MessageModelList.Add(messageModel);
                        }
                    }


                    // メッセージモデルリストの出力
                    if (resultJson.MessageModelList != null)
                    {
                        // Every message is written to the message CSV whatever its type, including
                        // INFO messages that were not promoted.
                        foreach (var message in resultJson.MessageModelList)
                        {
                            // getOrderでのINFOエラー時は、CSVにメッセージを格納する
                            if (message.messageCode.Contains("_INFO_001") || message.messageCode.Contains("_INFO_102"))
                            {
                                message.messageType = "ERROR";
                            }
                            GetStatusMessageCsv csv = new GetStatusMessageCsv();
                            csv.orderNumber = message.orderNumber;
                            csv.messageType = message.messageType;
                            csv.messageCode = message.messageCode;
                            csv.message = message.message;
                            storeReponseMessage[storeId].Add(csv);

                            // One ERROR or WARN message in any batch of any store is enough to set
                            // isError for the whole run.
                            if (message.messageType == "ERROR" || message.messageType == "WARN")
                            {
                                _isError = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the collected rows per store; stores with no rows are skipped, so their output
        /// file is not opened.
        /// </summary>
        public void ExportCsv()
        {
            // ⑤ csv出力処理
            foreach (var item in storeStatusCsvs)
            {
                // All stores append to the same output file, so their rows follow one another in
                // that file.
                if (item.Value.Count > 0)
                {
                    // The file is opened in append mode, and only a new, empty file gets the
                    // header. Rows from earlier runs are kept.
                    using (StreamWriter sw = new StreamWriter(localConfig.DataDirectory + "\\" + IF.OUT.GetStatus, true, IF.OUT.enc))
                    using (var csv = new CsvWriter(sw))
                    {
                        // Each store's writer is disposed before the next one opens, so after the
                        // first store writes, Length is above zero and no header is repeated
                        // between stores.
                        csv.Configuration.HasHeaderRecord = sw.BaseStream.Length == 0;
                        csv.Configuration.RegisterClassMap<GetStatusCsvMap>();
                        // Quoting every field keeps the CRLF-joined linkage numbers and any commas
                        // inside a single CSV field.
                        csv.Configuration.QuoteAllFields = true;
                        csv.WriteRecords(item.Value);
                    }
                    log.LogWrite(item.Key, this, MethodBase.GetCurrentMethod(), "ステータス取得_Result出力" , IF.IN.GetStatus, IF.OUT.GetStatus);
                }
            }

            // ⑥ ｅｒｒｏｒ・ワーニング・ＩＮＦＯが返却された場合
            foreach (var item in storeReponseMessage)
            {
                 // Messages use the same pattern as the result rows: one shared message file,
                 // appended to, with a header only when the file is empty.
                 if(item.Value.Count > 0)
                {
                    using (StreamWriter sw = new StreamWriter(
                        localConfig.DataDirectory + "\\" + IF.OUT.GetStatusMessage, true, IF.OUT.enc))
                    using (var csv = new CsvWriter(sw))
                    {
                        csv.Configuration.HasHeaderRecord = sw.BaseStream.Length == 0;
                        csv.Configuration.RegisterClassMap<GetStatusMessageCsvMap>();
                        csv.Configuration.QuoteAllFields = true;
                        csv.WriteRecords(item.Value);
                    }
                    // The log line names both the input file and the message output file for this
                    // store.
                    log.LogWrite(item.Key, this, MethodBase.GetCurrentMethod(), "ステータス取得_MessageModelList出力", IF.IN.GetStatus, IF.OUT.GetStatusMessage);
                }
            }
        }

    }
}
