/*
 * Sends updates for existing orders (wrapping, package, sender address, item and coupon fields)
 * across several stores. It reads an order CSV and optional package and coupon CSVs, fetches each
 * selected order's current state with getOrder, lays the non-blank CSV values over that state, and
 * hands the merged rows to a converter that builds per-store update requests. The public methods
 * share state and must run in order: ImportCsv fills the InCsv lists and StoreOrderNumber,
 * ConvertCsv reads them and feeds the converter, executes posts the converter's requests and
 * collects per-store messages, and ExportMessageCsv appends those messages to a CSV file. A store
 * is keyed by the first six characters of an order number, and that key selects the license key
 * and secret for every remote call.
 */
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Reflection;
using CsvHelper;
using CsvHelper.TypeConversion;
using RestSharp;

namespace RakutenPayLib
{
    /// <summary>
    /// One instance carries one run from import to export; its lists and maps are filled by earlier
    /// calls and read by later ones, so calling a step out of order works on empty or stale data.
    /// </summary>
    public class UpdateOrderSender
    {
        //やりとり単位ごとに作成
        private CsvJsonConverter.UpdateOrderSender converter;
        /// <summary>
        /// Both maps are keyed by store ID; every lookup indexes storeSecrets with a key already
        /// found in storeKeys, so the two maps need the same keys or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, string> storeKeys;
        private Dictionary<string, string> storeSecrets;

        /// <summary>
        /// Response messages per store, filled by executes and written by ExportMessageCsv; nothing
        /// clears them, so a second executes call adds to the first one's messages.
        /// </summary>
        private Dictionary<string, List<Csv.Out.UpdateOrderSenderMessageCsv>> storeResponseMessages;

        //ログ設定
        private LocalConfig.RpaySetting localConfig;
        /// <summary>
        /// Run log supplied by the caller and passed on to the remote calls, unlike the per-method
        /// userlog created with the user ID and "Update".
        /// </summary>
        private Rpay_Log log;

        //あらゆるエラーを検出するため、Postのレスポンスもチェック
        private bool _isError;
        /// <summary>
        /// Starts false and is set only in executes, on an ERROR or WARN message; nothing resets
        /// it, so once true it stays true for the instance's lifetime.
        /// </summary>
        public bool isError { get { return _isError; } }

        /// <summary>
        /// All rows read from the order CSV, including rows whose IsExec() is false; ConvertCsv
        /// overlays every row, but only rows whose order was fetched find a match.
        /// </summary>
        List<Csv.In.UpdateOrderSender_OrderCsv> InCsv_Order = new List<Csv.In.UpdateOrderSender_OrderCsv>() ;
        List<Csv.In.UpdateOrderSender_PackageCsv> InCsv_Package = new List<Csv.In.UpdateOrderSender_PackageCsv>();
        List<Csv.In.UpdateOrderSender_CouponCsv> InCsv_Coupon = new List<Csv.In.UpdateOrderSender_CouponCsv>();

        /// <summary>
        /// Store ID mapped to the order numbers to fetch, built from executable order rows only; a
        /// repeated order number is added once per row and sent in the getOrder request once per
        /// row.
        /// </summary>
        Dictionary<string, List<string>> StoreOrderNumber = new Dictionary<string, List<string>>();
        //ショップ毎のcsv行を保持し、executeで利用する

        public UpdateOrderSender(LocalConfig.RpaySetting localConfig, Dictionary<string, string> storeKeys, Dictionary<string, string> storeSecrets,Rpay_Log log)
        {
            // The converter is created once per instance and never reset, so every ConvertCsv call
            // adds its rows to the same converter.
            this.localConfig = localConfig;
            this.converter = new CsvJsonConverter.UpdateOrderSender();

            //店舗のLicenseKey,SecretをDictionaryで持つ
            this.storeKeys = storeKeys;
            this.storeSecrets = storeSecrets;

            // One message list is created per store in storeKeys up front, so executes can add to
            // storeResponseMessages[key] without checking that the key exists.
            this.storeResponseMessages = new Dictionary<string, List<Csv.Out.UpdateOrderSenderMessageCsv>>();
            foreach (var store in storeKeys) {
                this.storeResponseMessages[store.Key] = new List<Csv.Out.UpdateOrderSenderMessageCsv>();
            }

            this.log = log;
            _isError = false;
        }

        /// <summary>
        /// Returns the number of order rows whose IsExec() is true. Package and coupon rows are not
        /// counted, so a run with one executable order and ten package rows returns 1.
        /// </summary>
        public int ImportCsv() {

            int import_csv_row_count = 0;

            // This log is opened under the user ID and is used only for the row counts, separate
            // from the run log in the field.
            Rpay_Log userlog = new Rpay_Log(this.localConfig.UserId, "Update");

            //有料店舗フラグを利用
            var getShopReply = ServerConfig.GetRpayUserInfo(localConfig.UserId);
            // A failed user-info call is only logged; the method still reads r.Stores below to
            // apply the paid-store rule.
            IRestResponse rest = getShopReply.rest;
            var r = getShopReply.JsonResult;

            if (!rest.IsSuccessful)
            {
                log.ErrorWrite("", this, MethodBase.GetCurrentMethod(), "[StatusCode]" + rest.StatusCode + "[Message]" + rest.ErrorMessage);
            }
            
            // Resetting the lists and the map keeps a second ImportCsv call from mixing in rows or
            // order numbers from an earlier one.
            InCsv_Order = new List<Csv.In.UpdateOrderSender_OrderCsv>() ;
            InCsv_Package = new List<Csv.In.UpdateOrderSender_PackageCsv>();
            InCsv_Coupon = new List<Csv.In.UpdateOrderSender_CouponCsv>();

            StoreOrderNumber = new Dictionary<string, List<string>>();

            //注文CSV必須
            int function_csv_row_count = 0;
            List<Csv.In.UpdateOrderSender_OrderCsv> rows_Order = new List<Csv.In.UpdateOrderSender_OrderCsv>();
            // The order CSV is read without an existence check, so a missing file makes
            // StreamReader throw FileNotFoundException; the package and coupon files are checked
            // first and skipped when absent.
            using (var sr = new StreamReader(this.localConfig.DataDirectory + "\\" + IF.IN.UpdateOrderSender_Order, IF.IN.enc)) {
                using (var cr = new CsvReader(sr)) {
                    cr.Configuration.HasHeaderRecord = true;
                    // With both callbacks set to null, CsvHelper throws neither for headers the
                    // map cannot find nor for missing fields, and such properties keep their
                    // default values.
                    cr.Configuration.HeaderValidated = null;
                    cr.Configuration.MissingFieldFound = null;
                    cr.Configuration.RegisterClassMap<Csv.In.UpdateOrderSender_OrderMap>();
                    // ToList reads the whole file while the reader is open, so the rows stay
                    // usable after the using blocks dispose the reader.
                    this.InCsv_Order = cr.GetRecords<Csv.In.UpdateOrderSender_OrderCsv>().ToList();
                    foreach (Csv.In.UpdateOrderSender_OrderCsv row in this.InCsv_Order) {
                        // Only executable rows are grouped for fetching. The store ID is the order
                        // number's first six characters, e.g. "ABC123XYZ" gives "ABC123"; a
                        // shorter order number makes Substring throw ArgumentOutOfRangeException.
                        if (row.IsExec()) {
                            string StoreId = row.OrderNumber.Substring(0,6);
                            if (!StoreOrderNumber.ContainsKey(StoreId)) {
                                StoreOrderNumber[StoreId] = new List<string>();
                            }
                            StoreOrderNumber[StoreId].Add(row.OrderNumber);
                            function_csv_row_count++;
                            import_csv_row_count++;
                        }
                    }

                }
            }
            // The logged count is the executable rows only, not every row in the file.
            userlog.LogWrite("", this, MethodBase.GetCurrentMethod(), "CSVインポート[" + function_csv_row_count + "]", IF.IN.UpdateOrderSender_Order);

            //明細CSV
            if (System.IO.File.Exists(this.localConfig.DataDirectory + "\\" + IF.IN.UpdateOrderSender_Package)) {
                // Unlike the order file, each package row read is counted, with no IsExec filter.
                int csv_package_row_count = 0;
                List<Csv.In.UpdateOrderSender_PackageCsv> rows_Package = new List<Csv.In.UpdateOrderSender_PackageCsv>();
                using (var sr = new StreamReader(this.localConfig.DataDirectory + "\\" + IF.IN.UpdateOrderSender_Package, IF.IN.enc)) {
                    using (var cr = new CsvReader(sr)) {
                        cr.Configuration.HasHeaderRecord = true;
                        cr.Configuration.HeaderValidated = null;
                        cr.Configuration.MissingFieldFound = null;
                        cr.Configuration.RegisterClassMap<Csv.In.UpdateOrderSender_PackageMap>();
                        this.InCsv_Package = cr.GetRecords<Csv.In.UpdateOrderSender_PackageCsv>().ToList();

                        csv_package_row_count = InCsv_Package.Count;
                    }
                }
                //有料店舗判定
                for(int i=0;i< InCsv_Package.Count; i++)
                {
                    // Each package row's store is looked up in the user info returned above. For a
                    // store found with PaidUpdate false, Price and Units are set to null, so if
                    // Library.NullOrBlank treats null as blank, ConvertCsv keeps the fetched price
                    // and units for those rows. Rows of stores not in the list keep their CSV
                    // values.
                    string StoreId = InCsv_Package[i].OrderNumber.Substring(0, 6);
                    var store = r.Stores.Find(value => value.StoreId == StoreId) ;
                    if (store != null) {
                        if (!store.PaidUpdate) {
                            InCsv_Package[i].Price = null;
                            InCsv_Package[i].Units = null;
                        }
                    }
                }
                userlog.LogWrite("", this, MethodBase.GetCurrentMethod(), "CSVインポート[" + csv_package_row_count + "]", IF.IN.UpdateOrderSender_Package);
            }

            //クーポンCSVは任意
            if (System.IO.File.Exists(this.localConfig.DataDirectory + "\\" + IF.IN.UpdateOrderSender_Coupon)) {
                // The coupon file is optional: when it is absent, InCsv_Coupon stays the empty
                // list created above and ConvertCsv changes no coupon rows.
                int csv_coupon_row_count = 0;
                List<Csv.In.UpdateOrderSender_CouponCsv> rows_Coupon = new List<Csv.In.UpdateOrderSender_CouponCsv>();
                using (var sr = new StreamReader(this.localConfig.DataDirectory + "\\" + IF.IN.UpdateOrderSender_Coupon, IF.IN.enc)) {
                    using (var cr = new CsvReader(sr)) {
                        cr.Configuration.HasHeaderRecord = true;
                        cr.Configuration.HeaderValidated = null;
                        // MissingFieldFound is not set here, so it keeps CsvHelper's default,
                        // which throws when a mapped field is missing from a row.
                        cr.Configuration.RegisterClassMap<Csv.In.UpdateOrderSender_CouponMap>();
                        this.InCsv_Coupon = cr.GetRecords<Csv.In.UpdateOrderSender_CouponCsv>().ToList();

                        csv_coupon_row_count = InCsv_Coupon.Count;
                    }
                }
                userlog.LogWrite("", this, MethodBase.GetCurrentMethod(), "CSVインポート[" + csv_coupon_row_count + "]", IF.IN.UpdateOrderSender_Coupon);
            }

            // Only the order count computed in the first block is returned.
            return import_csv_row_count;
        }

        /// <summary>
        /// Builds "current value" rows from each fetched order, then for every CSV row whose key
        /// matches copies each non-blank field over the fetched value; blank CSV cells keep the
        /// current value. The merged order, package and coupon lists are then added to the
        /// converter.
        /// </summary>
        public void ConvertCsv()
        {
            Rpay_Log userlog = new Rpay_Log(this.localConfig.UserId, "Update");

            //getOrderの逆マッピング

            //今回の更新では明細にクーポンが存在しないことを想定しています。更新後の明細は記入しないでください。更新前の明細はimportしたch-purchase-list.csvに記載された内容にて記入を行ってください。
            //支払い項目も記入しないでください。
            //楽天Pay仕様上、注文に依存しない、もしくは、更新になる明細の存在を想定しています。明細にクーポンが存在しない注文に対して明細にクーポンを記入した場合でのシステム挙動は未定義です。
            //CSVにて記入された更新後の明細の内、単価がゼロの場合は注文から該当の商品を取り消す仕様となります。
            //但し、明細を無くす更新は出来ません。１商品の時に単価をゼロに変更した場合は、システムエラーとなります。

            //getOrder
            List<ResponseJson.getOrder.OrderModel_Class> getResults = new List<ResponseJson.getOrder.OrderModel_Class>();
            // The user info is fetched again here; only its store list is used, and only to look
            // up a store per package row.
            var getShopReply = ServerConfig.GetRpayUserInfo(localConfig.UserId);
            IRestResponse rest = getShopReply.rest;
            var r = getShopReply.JsonResult;

            if (!rest.IsSuccessful)
            {
                log.ErrorWrite("", this, MethodBase.GetCurrentMethod(), "[StatusCode]" + rest.StatusCode + "[Message]" + rest.ErrorMessage);
            }

            var rStore = r.Stores;

            // These lists start with the fetched state and become the rows sent; CSV rows without
            // a matching fetched row are never added.
            List<Csv.In.UpdateOrderSender_OrderCsv> order = new List<Csv.In.UpdateOrderSender_OrderCsv>();
            List<Csv.In.UpdateOrderSender_PackageCsv> package = new List<Csv.In.UpdateOrderSender_PackageCsv>();
            List<Csv.In.UpdateOrderSender_CouponCsv> coupon = new List<Csv.In.UpdateOrderSender_CouponCsv>();

            //getOrder
            foreach (var storeOrder in StoreOrderNumber) {
                log.LogWrite(storeOrder.Key, this, MethodBase.GetCurrentMethod(), "対象注文取得リクエスト[" + storeOrder.Value.Count + "]");

                // A store ID taken from an order number but absent from storeKeys gets no fetch
                // and no rows; it is only logged in the else branch.
                if (storeKeys.ContainsKey(storeOrder.Key)) {
                    // All of the store's order numbers go in one call; getOrder splits them into
                    // batches and merges the results.
                    ResponseJson.getOrder res = getOrder(this.localConfig.UserId, storeOrder.Key, storeKeys[storeOrder.Key], storeSecrets[storeOrder.Key], storeOrder.Value);
                    // getOrder creates OrderModelList before filling it, so this check passes for
                    // each store reached here, even with no orders found.
                    if (res.OrderModelList != null) {
                        log.LogWrite(storeOrder.Key, this, MethodBase.GetCurrentMethod(), "対象注文取得結果[" + res.OrderModelList.Count + "]");
                        foreach (ResponseJson.getOrder.OrderModel_Class getOrderResult in res.OrderModelList) {

                            // Only order number and the two wrapping blocks are filled from the
                            // fetched order; ReductionReason, TaxRecalcFlag and the wrapping
                            // delete flags start unset and get values only from the CSV.
                            Csv.In.UpdateOrderSender_OrderCsv row_order = new Csv.In.UpdateOrderSender_OrderCsv();
                            row_order.OrderNumber = getOrderResult.orderNumber;
                            if (getOrderResult.WrappingModel1 != null) {
                                row_order.Wrapping1_Title = getOrderResult.WrappingModel1.title;
                                row_order.Wrapping1_Price = getOrderResult.WrappingModel1.price;
                                row_order.Wrapping1_TaxRate = getOrderResult.WrappingModel1.taxRate;
                                row_order.Wrapping1_Name = getOrderResult.WrappingModel1.name;
                                row_order.Wrapping1_IncludeTaxFlag = getOrderResult.WrappingModel1.includeTaxFlag;
                            }
                            if (getOrderResult.WrappingModel2 != null) {
                                row_order.Wrapping2_Title = getOrderResult.WrappingModel2.title;
                                row_order.Wrapping2_Price = getOrderResult.WrappingModel2.price;
                                row_order.Wrapping2_TaxRate = getOrderResult.WrappingModel2.taxRate;
                                row_order.Wrapping2_Name = getOrderResult.WrappingModel2.name;
                                row_order.Wrapping2_IncludeTaxFlag = getOrderResult.WrappingModel2.includeTaxFlag;
                            }

                            // The order row is added before its packages and coupons, so the three
                            // lists keep the fetch order.
                            order.Add(row_order);

                            //送付先
                            foreach (var packageModel in getOrderResult.PackageModelList) {
                                //明細
                                foreach (var itemModel in packageModel.ItemModelList) {
                                    // One package row is made per item in each package, and the
                                    // package and sender fields are copied onto each row, so a
                                    // package with three items gives three rows with the same
                                    // address.
                                    Csv.In.UpdateOrderSender_PackageCsv row_package = new Csv.In.UpdateOrderSender_PackageCsv();
                                    row_package.OrderNumber = getOrderResult.orderNumber;
                                    row_package.BasketId = packageModel.basketId;
                                    row_package.PostagePrice = packageModel.postagePrice;
                                    row_package.PostageTaxRate = packageModel.postageTaxRate;
                                    row_package.DeliveryPrice = packageModel.deliveryPrice;
                                    row_package.DeliveryTaxRate = packageModel.deliveryTaxRate;
                                    row_package.GoodsTax = packageModel.goodsTax;
                                    row_package.Noshi = packageModel.noshi;
                                    row_package.PackageDeleteFlag = packageModel.packageDeleteFlag;
                                    row_package.ZipCode1 = packageModel.SenderModel.zipCode1;
                                    row_package.ZipCode2 = packageModel.SenderModel.zipCode2;
                                    row_package.Prefecture = packageModel.SenderModel.prefecture;
                                    row_package.City = packageModel.SenderModel.city;
                                    row_package.SubAddress = packageModel.SenderModel.subAddress;
                                    row_package.FamilyName = packageModel.SenderModel.familyName;
                                    row_package.FirstName = packageModel.SenderModel.firstName;
                                    row_package.FamilyNameKana = packageModel.SenderModel.familyNameKana;
                                    row_package.FirstNameKana = packageModel.SenderModel.firstNameKana;
                                    row_package.PhoneNumber1 = packageModel.SenderModel.phoneNumber1;
                                    row_package.PhoneNumber2 = packageModel.SenderModel.phoneNumber2;
                                    row_package.PhoneNumber3 = packageModel.SenderModel.phoneNumber3;
                                    row_package.ItemDetailId = itemModel.itemDetailId;
                                    row_package.ItemName = itemModel.itemName;
                                    row_package.ItemNumber = itemModel.itemNumber;
                                    row_package.Price = itemModel.price;
                                    row_package.TaxRate = itemModel.taxRate;
                                    row_package.Units = itemModel.units;
                                    row_package.IncludePostageFlag = itemModel.includePostageFlag;
                                    row_package.IncludeTaxFlag = itemModel.includeTaxFlag;
                                    row_package.IncludeCashOnDeliveryPostageFlag = itemModel.includeCashOnDeliveryPostageFlag;
                                    row_package.SelectedChoice = itemModel.selectedChoice;
                                    row_package.RestoreInventoryFlag = itemModel.restoreInventoryFlag;
                                    row_package.DeleteItemFlag = itemModel.deleteItemFlag;
                                    // Every SKU writes the same three fields, so with several SKUs
                                    // the row holds the last one's values.
                                    if (itemModel.SkuModelList.Count > 0) {
                                        itemModel.SkuModelList.ForEach(delegate (ResponseJson.getOrder.OrderModel_Class.SkuModel_Class SkuModel) {
                                            row_package.VariantId = SkuModel.variantId;
                                            row_package.MerchantDefinedSkuId = SkuModel.merchantDefinedSkuId;
                                            row_package.SkuInfo = SkuModel.skuInfo;
                                        });
                                    }

                                    package.Add(row_package);
                                }
                            }

                            // Coupons are read only when the fetched order has a coupon list; a
                            // null list gives no coupon rows for that order.
                            if (getOrderResult.CouponModelList != null) {
                                //クーポン
                                foreach (var couponModel in getOrderResult.CouponModelList) {
                                    Csv.In.UpdateOrderSender_CouponCsv row_coupon = new Csv.In.UpdateOrderSender_CouponCsv();
                                    row_coupon.OrderNumber = getOrderResult.orderNumber;
                                    row_coupon.CouponCode = couponModel.couponCode;
                                    row_coupon.CouponPrice = couponModel.couponPrice;
                                    row_coupon.CouponUnit = couponModel.couponUnit;
                                    row_coupon.ItemId = couponModel.itemId;
                                    coupon.Add(row_coupon);
                                }
                            }
                        }
                    }
                } else {

                    // No getOrder call is made for this store, so its CSV rows find no match in
                    // the overlay below.
                    log.LogWrite(storeOrder.Key, this, MethodBase.GetCurrentMethod(), "該当する店舗IDが存在しません[" + storeOrder.Key + "]");
                }
            }

            userlog.LogWrite("", this, MethodBase.GetCurrentMethod(), "仮想注文CSV作成(現在値)[" + order.Count + "]");
            userlog.LogWrite("", this, MethodBase.GetCurrentMethod(), "仮想送付先CSV作成(現在値)[" + package.Count + "]");
            userlog.LogWrite("", this, MethodBase.GetCurrentMethod(), "仮想クーポンCSV作成(現在値)[" + coupon.Count + "]");

            //CSV値でSet操作
            foreach (Csv.In.UpdateOrderSender_OrderCsv row in this.InCsv_Order) {
                // FindIndex returns the first fetched row with this order number. When the CSV has
                // several rows for one order, each is applied in turn, so a later non-blank value
                // overwrites an earlier one.
                int index = order.FindIndex(value => value.OrderNumber == row.OrderNumber);
                if (index > -1) {
                    // The same pattern repeats for each field: a null or blank CSV cell keeps the
                    // fetched value, and any other value replaces it.
                    if (Library.NullOrBlank(row.ReductionReason) == false) {
                        order[index].ReductionReason = row.ReductionReason;
                    }
                    if (Library.NullOrBlank(row.TaxRecalcFlag) == false) {
                        order[index].TaxRecalcFlag = row.TaxRecalcFlag;
                    }
                    if (Library.NullOrBlank(row.Wrapping1_Title) == false) {
                        order[index].Wrapping1_Title = row.Wrapping1_Title;
                    }
                    if (Library.NullOrBlank(row.Wrapping1_Name) == false) {
                        order[index].Wrapping1_Name = row.Wrapping1_Name;
                    }
                    if (Library.NullOrBlank(row.Wrapping1_Price) == false) {
                        order[index].Wrapping1_Price = row.Wrapping1_Price;
                    }
                    if (Library.NullOrBlank(row.Wrapping1_TaxRate) == false) {
                        order[index].Wrapping1_TaxRate = row.Wrapping1_TaxRate;
                    }
                    if (Library.NullOrBlank(row.Wrapping1_IncludeTaxFlag) == false) {
                        order[index].Wrapping1_IncludeTaxFlag = row.Wrapping1_IncludeTaxFlag;
                    }
                    if (Library.NullOrBlank(row.Wrapping1_DeleteWrappingFlag) == false) {
                        order[index].Wrapping1_DeleteWrappingFlag = row.Wrapping1_DeleteWrappingFlag;
                    }

                    if (Library.NullOrBlank(row.Wrapping2_Title) == false) {
                        order[index].Wrapping2_Title = row.Wrapping2_Title;
                    }
                    if (Library.NullOrBlank(row.Wrapping2_Name) == false) {
                        order[index].Wrapping2_Name = row.Wrapping2_Name;
                    }
                    if (Library.NullOrBlank(row.Wrapping2_Price) == false) {
                        order[index].Wrapping2_Price = row.Wrapping2_Price;
                    }
                    if (Library.NullOrBlank(row.Wrapping2_TaxRate) == false) {
                        order[index].Wrapping2_TaxRate = row.Wrapping2_TaxRate;
                    }
                    if (Library.NullOrBlank(row.Wrapping2_IncludeTaxFlag) == false) {
                        order[index].Wrapping2_IncludeTaxFlag = row.Wrapping2_IncludeTaxFlag;
                    }
                    if (Library.NullOrBlank(row.Wrapping2_DeleteWrappingFlag) == false) {
                        order[index].Wrapping2_DeleteWrappingFlag = row.Wrapping2_DeleteWrappingFlag;
                    }
                }
            }

            // A package row matches only on order number, basket ID and item detail ID together,
            // so items or baskets not in the fetched order cannot be added; their CSV rows are
            // dropped.
            foreach (Csv.In.UpdateOrderSender_PackageCsv row in this.InCsv_Package) {
                int index = package.FindIndex(value => value.OrderNumber == row.OrderNumber && value.BasketId == row.BasketId && value.ItemDetailId == row.ItemDetailId);
                if (index > -1) {
                    // The store found here is not read by the field copies below.
                    string StoreId = row.OrderNumber.Substring(0, 6);
                    var store = rStore.Find(value => value.StoreId == StoreId);

                    if (Library.NullOrBlank(row.PostagePrice) == false) {
                        package[index].PostagePrice = row.PostagePrice;
                    }
                    if (Library.NullOrBlank(row.PostageTaxRate) == false) {
                        package[index].PostageTaxRate = row.PostageTaxRate;
                    }
                    if (Library.NullOrBlank(row.DeliveryPrice) == false) {
                        package[index].DeliveryPrice = row.DeliveryPrice;
                    }
                    if (Library.NullOrBlank(row.DeliveryTaxRate) == false) {
                        package[index].DeliveryTaxRate = row.DeliveryTaxRate;
                    }
                    if (Library.NullOrBlank(row.GoodsTax) == false) {
                        package[index].GoodsTax = row.GoodsTax;
                    }
                    if (Library.NullOrBlank(row.Noshi) == false) {
                        package[index].Noshi = row.Noshi;
                    }
                    if (Library.NullOrBlank(row.PackageDeleteFlag) == false) {
                        package[index].PackageDeleteFlag = row.PackageDeleteFlag;
                    }
                    if (Library.NullOrBlank(row.ZipCode1) == false) {
                        package[index].ZipCode1 = row.ZipCode1;
                    }
                    if (Library.NullOrBlank(row.ZipCode2) == false) {
                        package[index].ZipCode2 = row.ZipCode2;
                    }
                    if (Library.NullOrBlank(row.Prefecture) == false) {
                        package[index].Prefecture = row.Prefecture;
                    }
                    if (Library.NullOrBlank(row.City) == false) {
                        package[index].City = row.City;
                    }
                    if (Library.NullOrBlank(row.SubAddress) == false) {
                        package[index].SubAddress = row.SubAddress;
                    }
                    if (Library.NullOrBlank(row.FamilyName) == false) {
                        package[index].FamilyName = row.FamilyName;
                    }
                    if (Library.NullOrBlank(row.FirstName) == false) {
                        package[index].FirstName = row.FirstName;
                    }
                    if (Library.NullOrBlank(row.FamilyNameKana) == false) {
                        package[index].FamilyNameKana = row.FamilyNameKana;
                    }
                    if (Library.NullOrBlank(row.FirstNameKana) == false) {
                        package[index].FirstNameKana = row.FirstNameKana;
                    }
                    if (Library.NullOrBlank(row.PhoneNumber1) == false) {
                        package[index].PhoneNumber1 = row.PhoneNumber1;
                    }
                    if (Library.NullOrBlank(row.PhoneNumber2) == false) {
                        package[index].PhoneNumber2 = row.PhoneNumber2;
                    }
                    if (Library.NullOrBlank(row.PhoneNumber3) == false) {
                        package[index].PhoneNumber3 = row.PhoneNumber3;
                    }
                    if (Library.NullOrBlank(row.ItemName) == false) {
                        package[index].ItemName = row.ItemName;
                    }
                    if (Library.NullOrBlank(row.ItemNumber) == false) {
                        package[index].ItemNumber = row.ItemNumber;
                    }
                    // For stores marked not paid, ImportCsv already set Price and Units to null,
                    // so these two copies are where that rule takes effect.
                    if (Library.NullOrBlank(row.Price) == false) {
                        package[index].Price = row.Price;
                    }
                    if (Library.NullOrBlank(row.TaxRate) == false) {
                        package[index].TaxRate = row.TaxRate;
                    }
                    if (Library.NullOrBlank(row.Units) == false) {
                        package[index].Units = row.Units;
                    }
                    if (Library.NullOrBlank(row.IncludePostageFlag) == false) {
                        package[index].IncludePostageFlag = row.IncludePostageFlag;
                    }
                    if (Library.NullOrBlank(row.IncludeTaxFlag) == false) {
                        package[index].IncludeTaxFlag = row.IncludeTaxFlag;
                    }
                    if (Library.NullOrBlank(row.IncludeCashOnDeliveryPostageFlag) == false) {
                        package[index].IncludeCashOnDeliveryPostageFlag = row.IncludeCashOnDeliveryPostageFlag;
                    }
                    if (Library.NullOrBlank(row.RestoreInventoryFlag) == false) {
                        package[index].RestoreInventoryFlag = row.RestoreInventoryFlag;
                    }
                    // The SKU check below looks at the fetched row, not the CSV row:
                    // MerchantDefinedSkuId is copied only when the fetched item already has a
                    // VariantId.
                    if (Library.NullOrBlank(row.DeleteItemFlag) == false) {
                        package[index].DeleteItemFlag = row.DeleteItemFlag;
                    }
                    //既存のVariantIdに対してMerchantDefinedSkuIdの変更を行う場合のみ記入
                    if (Library.NullOrBlank(package[index].VariantId) == false && Library.NullOrBlank(row.MerchantDefinedSkuId) == false) {
                        package[index].MerchantDefinedSkuId = row.MerchantDefinedSkuId;
                    }
                }
            }
            foreach (Csv.In.UpdateOrderSender_CouponCsv row in this.InCsv_Coupon) {
                // Coupons match on order number and coupon code; only price, unit and item ID can
                // change, and a CSV coupon not on the fetched order is ignored.
                int index = coupon.FindIndex(value => value.OrderNumber == row.OrderNumber && value.CouponCode == row.CouponCode);
                if (index > -1) {
                    if (Library.NullOrBlank(row.CouponPrice) == false) {
                        coupon[index].CouponPrice = row.CouponPrice;
                    }
                    if (Library.NullOrBlank(row.CouponUnit) == false) {
                        coupon[index].CouponUnit = row.CouponUnit;
                    }
                    if (Library.NullOrBlank(row.ItemId) == false) {
                        coupon[index].ItemId = row.ItemId;
                    }
                }

            }

            // The three lists are added in order, package and coupon rows after the order rows
            // they refer to by order number.
            this.converter.AddRow(order);
            // The counts logged here are the fetched rows after the overlay, not the CSV row
            // counts.
            userlog.LogWrite("", this, MethodBase.GetCurrentMethod(), "CSVインポート(変換後)[" + order.Count + "]");

            this.converter.AddRow(package);
            userlog.LogWrite("", this, MethodBase.GetCurrentMethod(), "CSVインポート(変換後)[" + package.Count + "]");

            this.converter.AddRow(coupon);
            userlog.LogWrite("", this, MethodBase.GetCurrentMethod(), "CSVインポート(変換後)[" + coupon.Count + "]");
        }

        /// <summary>
        /// Posts every request the converter built, store by store, with that store's key and
        /// secret, and turns each response into rows in storeResponseMessages. Call it after
        /// ConvertCsv; before that the converter has no requests.
        /// </summary>
        public void executes()
        {
            foreach(var StoreRequest in this.converter.getAllStoreRequests())
            {
                foreach(var request in StoreRequest.Value)
                {
                    // storeKeys and storeSecrets are indexed directly, so a store key from the
                    // converter that is missing from either map throws KeyNotFoundException.
                    ResponseJson.UpdateOrderSender response = Library.execute<ResponseJson.UpdateOrderSender>(ApiEndpoint.updateOrderSender, request , storeKeys[StoreRequest.Key], storeSecrets[StoreRequest.Key], this.log);

                    // A non-null Results means an error for the whole request. It is logged and
                    // also turned into an ERROR message for the request's orderNumber, so the loop
                    // below records it and sets isError like any per-order error.
                    if (response.Results != null) {
                        log.LogWrite(StoreRequest.Key, this, MethodBase.GetCurrentMethod(), "Resultsエラー[ErrorCode]" + response.Results.errorCode + "[Message]" + response.Results.message);
                        ResponseJson.UpdateOrderSender.MesasgeModel_Class message = new ResponseJson.UpdateOrderSender.MesasgeModel_Class();
                        message.orderNumber = (string)request["orderNumber"];
                        message.messageType = "ERROR";
                        message.messageCode = response.Results.errorCode;
                        message.message = response.Results.message;

                        // The response may have no message list of its own when Results is set, so
                        // one is created before adding the made-up message.
                        if (response.MessageModelList == null) {
                            response.MessageModelList = new List<ResponseJson.UpdateOrderSender.MesasgeModel_Class>();
                        }
                        response.MessageModelList.Add(message);
                    }

                    if (response.MessageModelList != null) {
                        foreach (ResponseJson.UpdateOrderSender.MesasgeModel_Class MessageModel in response.MessageModelList) {
                            //（success以外の場合、注文が更新されていないことがあります。各orderNumberのmessageTypeのシステムメッセージをご確認ください）
                            //CSVに再度、エラーが出た注文情報のみを再アップロードしてください。
                            //サーバーエラーの場合、/bulktask/status/take を確認してステータスを問うことを規約上推奨しております。


                            Csv.Out.UpdateOrderSenderMessageCsv row = new Csv.Out.UpdateOrderSenderMessageCsv();
                            row.orderNumber = MessageModel.orderNumber;
                            row.messageType = MessageModel.messageType;
                            row.messageCode = MessageModel.messageCode;
                            row.message = MessageModel.message;
                            // Every message is recorded, whatever its type, so the exported file
                            // also lists non-error results.
                            storeResponseMessages[StoreRequest.Key].Add(row);

                            // Only ERROR and WARN set isError; any other message type is recorded
                            // without changing it.
                            if (MessageModel.messageType == "ERROR" || MessageModel.messageType == "WARN") {
                                _isError = true;
                                log.LogWrite(StoreRequest.Key, this, MethodBase.GetCurrentMethod(), "エラーあり[" + MessageModel.messageType + "][OrderNumber]" + MessageModel.orderNumber + "[Code]" + MessageModel.messageCode + "[Message]" + MessageModel.message);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fetches the given orders for one store in batches and merges every batch's orders and
        /// messages into one result. The result starts with both lists created, so an empty order
        /// list returns empty lists, not nulls.
        /// </summary>
        private ResponseJson.getOrder getOrder(string UserId, string StoreId, string LicenseKey, string ServiceSecret, List<string> orderNumberList)
        {
            ResponseJson.getOrder results = new ResponseJson.getOrder();
            results.MessageModelList = new List<ResponseJson.getOrder.MessageModel_Class>();
            results.OrderModelList = new List<ResponseJson.getOrder.OrderModel_Class>();

            // Library.Chunk is given a size of 100; each chunk it yields becomes one
            // getShippingModel request.
            var list = Library.Chunk(orderNumberList, 100).ToList();
            foreach (var chunk in list) {
                // A new GetOrder client is built per batch with the same store credentials and the
                // shared run log.
                GetOrder getOrder = new GetOrder(UserId, StoreId, LicenseKey, ServiceSecret, this.log);

                RequestJson.getOrder request = new RequestJson.getOrder();
                request.orderNumberList = chunk.ToList<string>();
                ResponseJson.getOrder response = getOrder.getShippingModel(request);
                // AddRange keeps batch order, so the merged list follows the order-number order
                // the batches were sent in.
                results.OrderModelList.AddRange(response.OrderModelList);
                results.MessageModelList.AddRange(response.MessageModelList);
            }

            return results;
        }

        /// <summary>
        /// Writes the collected messages; call it after executes, or every list is empty and
        /// nothing is written.
        /// </summary>
        public void ExportMessageCsv()
        {
            // Stores are written in the dictionary's enumeration order, and a store with no
            // messages is skipped, so no file is opened when there are no messages at all.
            foreach (var responseMessages in this.storeResponseMessages)
            {
                if (responseMessages.Value.Count > 0)
                {
                    // The file is opened in append mode, once per store with messages. Only a new,
                    // empty file gets the header row, and results from earlier runs stay in the
                    // file.
                    using (var sw = new StreamWriter(this.localConfig.DataDirectory + "\\" + IF.OUT.UpdateOrderSenderMessage, true, IF.OUT.enc))
                    {
                        using (var cw = new CsvWriter(sw))
                        {
                            cw.Configuration.HasHeaderRecord = sw.BaseStream.Length == 0;
                            cw.Configuration.RegisterClassMap<Csv.Out.UpdateOrderSenderMessageCsvMap>();
                            cw.Configuration.QuoteAllFields = true;
                            cw.WriteRecords(responseMessages.Value);
                        }
                    }
                    // One log line is written per store that had messages, under that store's key.
                    log.LogWrite(responseMessages.Key, this, MethodBase.GetCurrentMethod(), "送付先情報変更_MessageModelList出力", "", IF.OUT.UpdateOrderSenderMessage);
                }
            }
        }

    }
}
