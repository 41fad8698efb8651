/*
 * Runs one order fetch for the payment service as a small progress window and then closes the
 * program. Form1_Load shows the store ID and date range from the command line, and Form1_Shown
 * does the work on a background task while the UI thread waits in a message-pumping loop. The task
 * loads settings, clears old CSV output, chooses stores, pages through the order search, fetches
 * order details in batches of 100, exports one CSV, and in auto mode emails a summary. It then
 * updates the stored last-fetch time and adds the outputs to a zip archive. The task and the UI
 * thread share captured locals for the result message, icon and completion flags.
 */
using MetroFramework.Forms;
using MimeKit.Utils;
using MimeKit;
using RakutenPayLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static RakutenPayLib.ServerConfig.JsonGetRpayUserInfoResult;

namespace GetOrderCsv
{
    public partial class Form1 : MetroForm
    {
        //　別スレッドからコントロールを触る為にdelegateを定義
        private delegate void deleg(string start, string end);

        private string[] args;

        //　コントロールの値変更用メソッド
        private void setValue(string start, string end)
        {
            // Called only through Invoke from the worker task so the labels are set on the UI
            // thread.
            this.metroLabel2.Text = start;
            this.metroLabel3.Text = end;
        }

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Everything happens here, so the window is already visible before the long work starts;
        /// the method ends by exiting the application.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            // Index 0 is the executable path, so the five positional values start at index 1;
            // fewer than six entries throws before any work starts.
            string[] args = System.Environment.GetCommandLineArgs();
            var strUserId = args[1];
            var strStoreId = args[2];
            var StartDateTime = args[3];
            var EndDateTime = args[4];
            string[] OrderProgresses = args[5].Split(',');

            bool IsAuto = false;
            bool IsAutoUser = false;
            // Stays a default instance unless the user ID is "auto", and is read only on that
            // path.
            RakutenPayLib.LocalConfig.AutoSetting autoConfig = new RakutenPayLib.LocalConfig.AutoSetting();

            // In auto-user mode the saved user ID and checked progress values replace the
            // command-line ones, but args[5] must still be present because it was already split
            // above.
            if (strUserId == "auto")
            {
                var config = RakutenPayLib.LocalConfig.ConfigLoad();
                strUserId = config.UserId;

                autoConfig = RakutenPayLib.LocalConfig.AutoConfigLoad();

                OrderProgresses = autoConfig.CheckedCollection.ToArray();

                IsAutoUser = true;
            }


            Rpay_Log log = new Rpay_Log(strUserId, "getOrder");
            var dispMessage = "";
            var dispMessageIcon = System.Windows.Forms.MessageBoxIcon.Information;
            var dispMessageButton = System.Windows.Forms.MessageBoxButtons.OK;

            bool isCompleted = false;
            bool isCancel = false;
            // The lambda writes dispMessage, dispMessageIcon, IsAuto, StartDateTime, EndDateTime,
            // isCancel and isCompleted, which the UI thread reads after the wait loop.
            System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(() =>
         {
             try
             {
                RakutenPayLib.LocalConfig.RpaySetting config = RakutenPayLib.LocalConfig.ConfigLoad();

                RakutenPayLib.Library.DirectoryCheck(config.DataDirectory + RakutenPayLib.IF.OUT.GetOrderLog);

                // Only top-level CSV files in the log folder are removed, before anything new is
                // written there.
                foreach (System.IO.FileInfo file in new System.IO.DirectoryInfo(config.DataDirectory + RakutenPayLib.IF.OUT.GetOrderLog).EnumerateFiles("*.csv", System.IO.SearchOption.TopDirectoryOnly))
                {
                    file.Delete();
                    log.LogWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "注文取得結果CSV削除_" + file.FullName);
                }

                var files = new System.IO.DirectoryInfo(config.DataDirectory + RakutenPayLib.IF.OUT.GetOrderLog).EnumerateFiles("*archive.zip", System.IO.SearchOption.TopDirectoryOnly).OrderBy(f => f.CreationTime).ToArray();
                // At most one archive is removed per run: with six archives, only the oldest by
                // creation time goes and five remain.
                if (files.Length > 4)
                {
                    files[0].Delete();
                    log.LogWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "注文取得archive削除_" + files[0].FullName);
                }

                var (restResponse, info) = RakutenPayLib.ServerConfig.GetRpayUserInfo(strUserId);
                // A failed call is only logged; the code goes on to read info.Stores.
                if (restResponse.IsSuccessful == false)
                {
                    log.ErrorWrite("", this, System.Reflection.MethodInfo.GetCurrentMethod(), "[StatusCode]" + restResponse.StatusCode.ToString() + "[Message]" + restResponse.ErrorMessage);
                }
                var storeConfigs = info.Stores;

                // "all" keeps every store from the server, "auto" keeps the auto-enabled ones and
                // moves the date range, and any other value picks the single store with that ID.
                switch (strStoreId)
                {
                    case "all":
                        break;

                    case "auto":
                        IsAuto = true;

                        storeConfigs = new List<RpayStore>();
                        foreach (var storeConfig in info.Stores)
                        {
                            // When the user is also "auto", a store must be both auto-enabled on
                            // the server and listed in the local auto setting.
                            if (storeConfig.Auto)
                            {
                                if (IsAutoUser)
                                {
                                    if (autoConfig.StoreCollection.FindIndex(value => value == storeConfig.StoreId) > -1)
                                    {
                                        storeConfigs.Add(storeConfig);
                                    }
                                }
                                else
                                {
                                    storeConfigs.Add(storeConfig);
                                }
                            }
                        }

                        RakutenPayLib.ServerConfig.JsonGetRpayStoreDatetimeInfoResult datetimeinfo;
                        (restResponse, datetimeinfo) = RakutenPayLib.ServerConfig.GetRpayStoreDatetimeInfo(strUserId, strStoreId);
                        if (restResponse.IsSuccessful == false)
                        {
                            log.ErrorWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "[StatusCode]" + restResponse.StatusCode.ToString() + "[Message]" + restResponse.ErrorMessage);
                        }

                        // When Status is not "OK", the start and end times from the command line
                        // are kept.
                        if (datetimeinfo.Status == "OK")
                        {

                            // The '+0900' part is written as literal text and not taken from the
                            // machine's zone: local 13:05:00 becomes ...T13:05:00+0900.
                            StartDateTime = datetimeinfo.StartDatetime.ToString("yyyy-MM-ddTHH:mm:ss+0900");
                            var now = DateTime.Now;

                            EndDateTime = now.ToString("yyyy-MM-ddTHH:mm:ss+0900");

                            // Invoke blocks until the UI thread runs setValue, which works only
                            // because the UI thread keeps calling DoEvents in the wait loop below.
                            this.Invoke(new deleg(setValue), StartDateTime, EndDateTime);
                        }

                        break;

                    default:
                        // An unknown store ID gives index -1, so the next line throws and the
                        // outer catch reports the error.
                        var storeindex = storeConfigs.FindIndex(value => value.StoreId == strStoreId);
                        var selectStore = storeConfigs[storeindex];
                        storeConfigs = new List<RpayStore>();
                        storeConfigs.Add(selectStore);
                        break;
                }


                // One converter gathers responses from every store, so a single export covers all
                // of them.
                var converter = new RakutenPayLib.JsonCsvConverter.GetOrder();
                foreach (var storeConfig in storeConfigs)
                {
                    List<int> orderProgressList = new List<int>();
                    if (OrderProgresses.Length > 0)
                    {
                        try
                        {
                            // The whole parse is done before AddRange, so one bad value leaves the
                            // list empty: "1,x" and an empty argument both give no filter values.
                            orderProgressList.AddRange(OrderProgresses.Select(s => int.Parse(s)).ToArray());
                        }
                        catch (Exception)
                        {

                        }
                    }

                    var order = new RakutenPayLib.SearchOrder(strUserId, storeConfig.StoreId, storeConfig.LicenseKey, storeConfig.ServiceSecret);
                    var json_searchOrder = new RakutenPayLib.RequestJson.SearchOrder();

                    
                    json_searchOrder.dateType = 1;
                    json_searchOrder.startDatetime = StartDateTime;
                    json_searchOrder.endDatetime = EndDateTime;
                    json_searchOrder.orderProgressList = orderProgressList;
                    // The first page is requested separately to learn totalPages; each page asks
                    // for up to 1000 records.
                    json_searchOrder.PaginationRequestModel = new RakutenPayLib.RequestJson.SearchOrder.PaginationRequestModel_Class() { requestRecordsAmount = 1000, requestPage = 1 };
                    if (!order.execute(json_searchOrder))
                    {
                        string ErrorMessage = "";
                        try
                        {
                            // When there is no inner exception, the resulting exception sends
                            // control to the catch, which uses the raw response body instead.
                            ErrorMessage = "[" + order.RestResponse.ErrorMessage + "]" + order.RestResponse.ErrorException.InnerException.Message;
                        }
                        catch (Exception)
                        {
                            ErrorMessage = order.RestResponse.Content;
                        }

                        log.ErrorWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), ErrorMessage);

                        dispMessageIcon = System.Windows.Forms.MessageBoxIcon.Error;
                        dispMessage = ErrorMessage;

                        // Return leaves the whole task, so later stores, CSV export, mail, time
                        // update and archiving are all skipped; the wait loop ends because the
                        // task has completed.
                        return;
                    }
                    log.LogWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "注文検索[Start]" + StartDateTime + "[End]" + EndDateTime);

                    // A non-null Results object means the service reported an error even though
                    // the HTTP call succeeded.
                    if (order.Response.Results != null)
                    {
                        log.ErrorWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "[" + order.Response.Results.errorCode + "]" + order.Response.Results.message);

                        dispMessageIcon = System.Windows.Forms.MessageBoxIcon.Error;
                        dispMessage = "[" + order.Response.Results.errorCode + "]" + order.Response.Results.message;

                        return;
                    }
                    else
                    {
                        // A store whose search has no order number list is skipped without a
                        // message and adds nothing to the export.
                        if (order.Response.orderNumberList != null)
                        {
                            // Called once per store that has orders, before the detail requests.
                            RakutenPayLib.GetSubStatusList.getSubStatusList(strUserId, storeConfig.StoreId, storeConfig.LicenseKey, storeConfig.ServiceSecret, log);

                            var orders = order.Response.orderNumberList;
                            var maxpages = order.Response.PaginationResponseModel.totalPages.Value;
                            // page counts from 1 and requests page + 1, so pages 2 to totalPages
                            // are fetched: with totalPages 3 the loop requests 2 and then 3.
                            for (int page = 1; page < maxpages; page++)
                            {
                                json_searchOrder = new RakutenPayLib.RequestJson.SearchOrder();

                                json_searchOrder.dateType = 1;
                                json_searchOrder.startDatetime = StartDateTime;
                                json_searchOrder.endDatetime = EndDateTime;
                                json_searchOrder.orderProgressList = orderProgressList;
                                json_searchOrder.PaginationRequestModel = new RakutenPayLib.RequestJson.SearchOrder.PaginationRequestModel_Class() { requestRecordsAmount = 1000, requestPage = page + 1 };

                                // A failed call on a later page stops the fetch as on the first page.
                                if (!order.execute(json_searchOrder))
                                {
                                    dispMessage = "[" + order.RestResponse.ErrorMessage + "]" + order.RestResponse.Content;
                                    log.ErrorWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), dispMessage);
                                    dispMessageIcon = System.Windows.Forms.MessageBoxIcon.Error;
                                    return;
                                }
                                log.LogWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "注文検索[Start]" + StartDateTime + "[End]" + EndDateTime + "[Page]" + page.ToString());

                                if (order.Response.Results != null)
                                {
                                    log.ErrorWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "[" + order.Response.Results.errorCode + "]" + order.Response.Results.message);

                                    dispMessageIcon = System.Windows.Forms.MessageBoxIcon.Error;
                                    dispMessage = "[" + order.Response.Results.errorCode + "]" + order.Response.Results.message;

                                    return;
                                }
                                else
                                {
                                    orders.AddRange(order.Response.orderNumberList);

                                    // totalPages is re-read from each response, so the loop bound
                                    // follows the latest count the service reports.
                                    maxpages = order.Response.PaginationResponseModel.totalPages.Value;
                                }
                            }

                            // Duplicate order numbers from different pages are removed before
                            // details are requested.
                            orders = orders.Distinct().ToList();

                            var getsOrders = new RakutenPayLib.GetOrder(strUserId, storeConfig.StoreId, storeConfig.LicenseKey, storeConfig.ServiceSecret, log);
                            log.LogWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "受注番号取得" + orders.Count.ToString());

                            RakutenPayLib.RequestJson.getOrder ordersjson = new RakutenPayLib.RequestJson.getOrder();
                            // Numbers are queued in batches of 100, and the last call after the
                            // loop queues the rest: 250 orders become 100, 100 and 50.
                            foreach (var ordernumber in orders)
                            {
                                ordersjson.orderNumberList.Add(ordernumber);
                                if (ordersjson.orderNumberList.Count == 100)
                                {
                                    getsOrders.AddReqeust(ordersjson);
                                    ordersjson = new RakutenPayLib.RequestJson.getOrder();
                                }
                            }

                            getsOrders.AddReqeust(ordersjson);

                            getsOrders.executes();
                            converter.AddJson(getsOrders.Reponses);
                        }
                    }
                }
                log.LogWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "注文取得");

                // A result of -1 is handled as no data, any other value as the number of exported
                // rows.
                var ExportCount = converter.ExportCsv();
                if (ExportCount == -1)
                {
                    dispMessage = "取得データがありませんでした";
                    dispMessageIcon = System.Windows.Forms.MessageBoxIcon.Warning;
                    log.LogWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "取得データなし");
                }
                else
                {
                    dispMessage = "取得完了";
                    log.LogWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "CSV出力[" + ExportCount.ToString() + "]", "", RakutenPayLib.IF.OUT.GetOrder);
                }

                //メール送信
                if (IsAuto)
                {
                    //メール送信
                    if (new IsEMail().IsEmailValid(config.MailAddress))
                    {
                        using (var smtpclient = new MailKit.Net.Smtp.SmtpClient())
                        {
                            // The no-data value -1 is shown as 0 in the subject and body.
                            var msgCount = ExportCount;
                            if (msgCount == -1)
                            {
                                msgCount = 0;
                            }


                            // Host and port come from appSettings, with fallbacks to the shown
                            // host and port 25, and the connection is upgraded with STARTTLS.
                            smtpclient.Connect(System.Configuration.ConfigurationManager.AppSettings["MailHost"] ?? "mail.support-desk.example", int.Parse(System.Configuration.ConfigurationManager.AppSettings["MailPort"] ?? "25"), MailKit.Security.SecureSocketOptions.StartTls);
                            // The mail account comes from the program's settings (appSettings MailUser, MailPassword).
                            smtpclient.Authenticate(System.Configuration.ConfigurationManager.AppSettings["MailUser"], System.Configuration.ConfigurationManager.AppSettings["MailPassword"]);


                            MimeMessage msg = new MimeMessage();
                            BodyBuilder bodyBuilder = new BodyBuilder();

                            //送信元と送信先 
                            msg.From.Add(new MailboxAddress("【自動】楽天ペイ注文取得", "rpay@support-desk.example"));
                            msg.To.Add(MailboxAddress.Parse(config.MailAddress));
                            msg.ReplyTo.Add(new MailboxAddress("サンプル運営事務局", "support@support-desk.example"));

                            //件名 
                            msg.Subject = "【楽天ペイ】注文取得が実行されました。【" + msgCount + "件】";
                            //本文 

                            bodyBuilder.TextBody = "";

                            bodyBuilder.TextBody += "楽天ペイ注文取得が実行されました。\r\n";
                            bodyBuilder.TextBody += "\r\n";
                            bodyBuilder.TextBody += "[対象期間]\r\n";
                            bodyBuilder.TextBody += StartDateTime + "～" + EndDateTime + "\r\n";
                            bodyBuilder.TextBody += "[取得件数]\r\n";
                            bodyBuilder.TextBody += msgCount + "件\r\n";
                            bodyBuilder.TextBody += "\r\n";
                            bodyBuilder.TextBody += "\r\n";
                            bodyBuilder.TextBody += "\r\n";

                            msg.Body = bodyBuilder.ToMessageBody();

                            //送信 
                            smtpclient.Send(msg);
                            // Disconnect(true) sends QUIT before the using block disposes the
                            // client.
                            smtpclient.Disconnect(true);
                        }
                    }
                }
                




                //最終取得日更新
                var checkDTime = DateTime.ParseExact(EndDateTime, "yyyy-MM-ddTHH:mm:ss+0900", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                // ParseExact needs EndDateTime in exactly this format, which the auto path
                // produces; a command-line end time in another form throws FormatException into
                // the catch below, before archiving.
                RakutenPayLib.ServerConfig.JsonUpdateRpayStoreDatetimeInfoResult resultinfo;
                (restResponse, resultinfo) = RakutenPayLib.ServerConfig.UpdateRpayStoreDatetimeInfo(strUserId, strStoreId, checkDTime.AddMinutes(-1), checkDTime);
                if (restResponse.IsSuccessful == false)
                {
                    log.ErrorWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "[StatusCode]" + restResponse.StatusCode.ToString() + "[Message]" + restResponse.ErrorMessage);
                }





                string archiveFile = "";
                // Only top-level files ending in archive.zip are considered.
                var archives = System.IO.Directory.GetFileSystemEntries(config.DataDirectory + RakutenPayLib.IF.OUT.GetOrderLog, "*archive.zip");
                if (archives.Length > 0)
                {
                    
                    //古いものが0に来るように
                    archives = archives.OrderBy(f => System.IO.File.GetCreationTime(f)).ToArray();
                    // The newest archive is reused until it is more than 7 days old by creation
                    // time; after that a new file named with today's yyyyMMdd is used.
                    archiveFile = archives[archives.Length - 1];//最後に増えたもの
                    if (DateTime.Now > System.IO.File.GetCreationTime(archiveFile).AddDays(7))
                    {
                        archiveFile = config.DataDirectory + RakutenPayLib.IF.OUT.GetOrderLog + "\\" + DateTime.Now.ToString("yyyyMMdd") + "_archive.zip";
                        log.LogWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "注文取得新規archive作成_" + archiveFile);
                    }

                }
                else
                {
                    // With no archive yet, the first one is named from today's date.
                    archiveFile = config.DataDirectory + RakutenPayLib.IF.OUT.GetOrderLog + "\\" + DateTime.Now.ToString("yyyyMMdd") + "_archive.zip";
                    log.LogWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "注文取得新規archive作成_" + archiveFile);
                }

                //アーカイブ
                RakutenPayLib.Library.Logging logging = new RakutenPayLib.Library.Logging();
                // The exported order file and the message file in the data folder are the files
                // added to the archive.
                string[] outputs = { config.DataDirectory + "\\" + RakutenPayLib.IF.OUT.GetOrder, config.DataDirectory + "\\" + RakutenPayLib.IF.OUT.GetOrderMessage };
                // A true result ends the task here without setting isCompleted, and the wait loop
                // also breaks on isCancel.
                isCancel = RakutenPayLib.Library.AddArchive(logging, log, outputs, config.DataDirectory + RakutenPayLib.IF.OUT.GetOrderLog, archiveFile, this, "注文取得ファイルarchive追加_", isCancel);
                if (isCancel)
                {
                    return;
                }
            }
             catch (Exception error)
            {
                // Any exception in the task is logged with its stack trace and only its Message is
                // shown to the user.
                log.ErrorWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "[例外発生]" + error.ToString());

                dispMessageIcon = System.Windows.Forms.MessageBoxIcon.Error;
                dispMessage = error.Message;

                return;
            }

            // Reached only when no earlier return ran.
            isCompleted = true;
         });

            // Polling every 10 ms with DoEvents keeps the window painted and lets the Invoke from
            // the task run; without it that Invoke would block forever.
            while (!task.IsCompleted && !isCompleted)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);

                if (isCancel)
                {
                    break;
                }
            }

            // In auto mode the result is only logged, so an unattended run never waits on a
            // dialog.
            if (IsAuto)
            {
                log.LogWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), dispMessage);
            }
            else
            {
                MetroFramework.MetroMessageBox.Show(this, dispMessage, "完了", dispMessageButton, dispMessageIcon);
            }


            log.LogWrite(strStoreId, this, System.Reflection.MethodInfo.GetCurrentMethod(), "終了");
            // Called after the dialog is dismissed, or at once in auto mode.
            System.Windows.Forms.Application.Exit();

        }

        /// <summary>
        /// Reads the same arguments as Form1_Shown so the labels show the requested range before
        /// the fetch begins; auto mode may replace them later.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            string[] args = System.Environment.GetCommandLineArgs();
            var strUserId = args[1];
            var strStoreId = args[2];
            var StartDateTime = args[3];
            var EndDateTime = args[4];
            string[] OrderProgresses = args[5].Split(',');

            this.metroLabel1.Text = "店舗ID：" + strStoreId;
            this.metroLabel2.Text = StartDateTime;
            this.metroLabel3.Text = EndDateTime;


        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing the window ends the whole process with exit code 0, even while the
            // background task is still running.
            Environment.Exit(0);
        }
    }
}
