/*
 * Runs one library job chosen by the first argument. config and auto only open a settings form and
 * return once it closes. Every other job loads the local config, fetches the user's stores from
 * the server and builds maps of decrypted licence key and service secret by store id. It then
 * creates the job object and calls its import, execute and export steps in that order. Last, it
 * prints the error flag and every file under the data folder changed since the job began. A
 * missing or unknown job prints the usage and exits with 2; otherwise the exit code is 0, even
 * when isError is true.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RakutenPayLib;

namespace RakutenPayExample
{
    /// <summary>
    /// Plays the part of the product's other tools, which call the library: runs one library job
    /// from the command line on the CSV files in the data folder.
    /// </summary>
    static class Program
    {
        const string Usage = "usage: RakutenPayExample.exe config|auto|confirm|cancel|cancelaftershipping|shipping|sender|delivery|memo|orderer|remarks|status";

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the thread that runs the config and
        /// auto forms.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            var job = args[0];
            if (job == "config" || job == "auto")
            {
                Application.EnableVisualStyles();
                // The cast gives both branches the common type Form, and Run blocks until that
                // form is closed.
                Application.Run(job == "config" ? (Form)new Config() : new AutoSetting());
                return 0;
            }

            var config = LocalConfig.ConfigLoad();
            var stores = ServerConfig.GetRpayUserInfo(config.UserId).JsonResult.Stores;
            // ToDictionary throws when a StoreId repeats; each store's key is decrypted using the
            // user id together with that store's id.
            var keys = stores.ToDictionary(s => s.StoreId, s => Library.Decrypt(s.LicenseKey, config.UserId, s.StoreId));
            var secrets = stores.ToDictionary(s => s.StoreId, s => s.ServiceSecret);
            var log = new Rpay_Log(config.UserId, job);
            // Set one second back so that files written right as the job starts still pass the >=
            // test in the listing at the end.
            var started = DateTime.Now.AddSeconds(-1);
            bool isError;
            switch (job)
            {
                case "confirm":
                    var confirm = new ConfirmOrder(config, keys, secrets, log);
                    confirm.ImportCsv(); confirm.executes(); confirm.ExportMessageCsv();
                    isError = confirm.isError;
                    break;
                case "cancel":
                case "cancelaftershipping":
                    // Both cancel jobs share one class; only the input and output file ids, the
                    // job name and the endpoint differ.
                    var cancel = job == "cancel"
                        ? new CancelOrder(config, keys, secrets, log, IF.IN.CancelOrder, IF.OUT.CancelOrderMessage, "CancelOrder", ApiEndpoint.cancelOrder)
                        : new CancelOrder(config, keys, secrets, log, IF.IN.CancelOrderAfterShipping, IF.OUT.CancelOrderAfterShippingMessage, "CancelOrderAfterShipping", ApiEndpoint.cancelOrderAfterShipping);
                    cancel.ImportCsv(); cancel.executes(); cancel.ExportMessageCsv();
                    isError = cancel.isError;
                    break;
                case "shipping":
                    var shipping = new UpdateOrderShipping(config, keys, secrets, log);
                    shipping.ImportCsv(); shipping.executes(); shipping.ExportCsv();
                    isError = shipping.isError;
                    break;
                case "sender":
                    var sender = new UpdateOrderSender(config, keys, secrets, log);
                    // Only the sender job converts the imported CSV before executing it.
                    sender.ImportCsv(); sender.ConvertCsv(); sender.executes(); sender.ExportMessageCsv();
                    isError = sender.isError;
                    break;
                case "delivery":
                    var delivery = new UpdateOrderDelivery(config, keys, secrets, log);
                    delivery.ImportCsv(); delivery.executes(); delivery.ExportMessageCsv();
                    isError = delivery.isError;
                    break;
                case "memo":
                    var memo = new UpdateOrderMemo(config, keys, secrets, log);
                    memo.ImportCsv(); memo.executes(); memo.ExportMessageCsv();
                    isError = memo.isError;
                    break;
                case "orderer":
                    var orderer = new UpdateOrderOrderer(config, keys, secrets, log);
                    orderer.ImportCsv(); orderer.executes(); orderer.ExportMessageCsv();
                    isError = orderer.isError;
                    break;
                case "remarks":
                    var remarks = new UpdateOrderRemarks(config, keys, secrets, log);
                    remarks.ImportCsv(); remarks.executes(); remarks.ExportMessageCsv();
                    isError = remarks.isError;
                    break;
                case "status":
                    // Status takes the whole store records keyed by id instead of the decrypted
                    // keys and secrets, and its step is execute, not executes.
                    var status = new GetStatus(config, stores.ToDictionary(s => s.StoreId), log);
                    status.ImportCsv(); status.execute(); status.ExportCsv();
                    isError = status.isError;
                    break;
                default:
                    Console.Error.WriteLine(Usage);
                    return 2;
            }

            Console.WriteLine("isError: " + isError);
            // Lists every file below the data folder, subfolders included, whose write time is not
            // before started, so files changed by other processes in that window appear too.
            foreach (var file in Directory.GetFiles(config.DataDirectory, "*", SearchOption.AllDirectories).Where(f => File.GetLastWriteTime(f) >= started))
            {
                Console.WriteLine("written: " + file);
            }
            return 0;
        }
    }
}
