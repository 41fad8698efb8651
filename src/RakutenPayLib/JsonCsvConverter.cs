/*
 * Flattens deserialized API responses into quoted CSV files. GetSubStatusList does it in one call:
 * it builds one row per sub-status of each status model and writes them straight to a per-store
 * file under the data directory. GetOrder works in two steps. AddJson calls add one row per item
 * of each package of each order to an in-memory list, repeating the order and package fields on
 * every row, and ExportCsv then writes that whole list. Both writers take the text encoding from
 * the local config, or shift_jis when none is set, and write a header whose columns come from a
 * registered class map. Nothing in GetOrder ever empties the list, so every export holds the rows
 * of every AddJson call made on that instance.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Newtonsoft.Json;
using static RakutenPayLib.Csv.Out;
using static RakutenPayLib.ResponseJson;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RakutenPayLib
{
    public class JsonCsvConverter
    {
        /// <summary>
        /// Holds no state: each AddJson call loads the config, builds its rows and writes its own
        /// file.
        /// </summary>
        public class GetSubStatusList
        {

            /// <summary>
            /// The target file is DataDirectory\&lt;IF.OUT.SubStatusList&gt;\&lt;storeId&gt;.csv,
            /// and it is replaced in full on each call that produces rows.
            /// </summary>
            public void AddJson(ResponseJson.getSubStatusList response, string storeId)
            {
                // Two status models with three and one sub-statuses give four rows; each row
                // carries its parent's orderProgress and the storeId passed in by the caller.
                List<SubStatusListCsv> csvModel = new List<SubStatusListCsv>();
                // Rows are built only when response.Results is null; otherwise the method returns
                // without reading the status list or touching the disk.
                if (response.Results == null)
                {
                    foreach (var statusModelList in response.StatusModelList)
                    {
                        foreach (var subStatusModelList in statusModelList.SubStatusModelList)
                        {
                            csvModel.Add(new SubStatusListCsv
                            {
                                storeId = storeId,
                                orderProgress = statusModelList.orderProgress,
                                subStatusId = subStatusModelList.subStatusId,
                                subStatusName = subStatusModelList.subStatusName,
                                orderby = subStatusModelList.orderby
                            });
                        }
                    }
                    // With no rows, the file is neither created nor overwritten, so an earlier
                    // export for the same store stays as it was.
                    if (csvModel.Count > 0)
                    {
                        //CSVファイルの確認
                        var rpayLocalConfig = LocalConfig.ConfigLoad();
                        // A name that Encoding.GetEncoding does not recognise throws
                        // ArgumentException before any directory or file is touched.
                        Encoding enc = null;
                        if (rpayLocalConfig.Encoding != null)
                        {
                            enc = Encoding.GetEncoding(rpayLocalConfig.Encoding);
                        }
                        else
                        {
                            enc = Encoding.GetEncoding("shift_jis");
                        }

                        //出力ディレクトリが存在しないなら作る
                        if (!System.IO.Directory.Exists(rpayLocalConfig.DataDirectory + @"\" + IF.OUT.SubStatusList))
                        {
                            // CreateDirectory also creates any missing parent folders of
                            // DataDirectory.
                            System.IO.Directory.CreateDirectory(rpayLocalConfig.DataDirectory + @"\" + IF.OUT.SubStatusList);
                        }

                        //CSV出力
                        using (StreamWriter sw = new StreamWriter(rpayLocalConfig.DataDirectory + @"\" + IF.OUT.SubStatusList + @"\" + storeId + @".csv", false, enc))
                        using (var csv = new CsvWriter(sw))
                        {
                            // The header is written from the class map, so the map, not the
                            // property order of SubStatusListCsv, decides the column names and
                            // their order.
                            csv.Configuration.HasHeaderRecord = true;
                            csv.Configuration.RegisterClassMap<SubStatusListCsvMap>();
                            // Every field is quoted, including numbers and empty strings.
                            csv.Configuration.QuoteAllFields = true;

                            // WriteRecords writes the header first and then one line per list
                            // entry, in list order; disposing the writers flushes them and closes
                            // the file.
                            csv.WriteRecords(csvModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects order rows across several AddJson calls; ExportCsv writes them out, and the
        /// instance keeps them after the export.
        /// </summary>
        public class GetOrder
        {

            Rpay_Log log;
            /// <summary>
            /// Grows with each AddJson call and is never cleared, so a second ExportCsv writes the
            /// earlier rows again along with the new ones.
            /// </summary>
            private List<OrderCsv> outCsv;
            /// <summary>
            /// The instance created here is replaced in the constructor by the loaded config.
            /// </summary>
            LocalConfig.RpaySetting localConfig = new LocalConfig.RpaySetting();

            //コンストラクタ
            public GetOrder()
            {
                // The config is loaded once, here; ExportCsv uses this copy's DataDirectory for
                // the default path but loads the config again to pick the encoding.
                localConfig = LocalConfig.ConfigLoad();
                outCsv = new List<OrderCsv>();
            }

            /// <summary>
            /// JSONレスポンスをCSV出力配列に格納する
            /// </summary>
            /// <param name="response">Rpayのレスポンス型</param>
            public void AddJson(ResponseJson.getOrder response)
            {
                //注文IDが同じでも配送ごとに取得するので、出力配列に重複はしない。

                foreach (var orderModel in response.OrderModelList)
                {
                    // Shipping data belongs to the package, so it is gathered once and then copied
                    // onto each item row of that package.
                    foreach (var pakageModel in orderModel.PackageModelList)
                    {
                        // With no shipping models, both values stay "" on every row of the
                        // package.
                        string shippingDetailId = "";
                        string shippingDate = "";
                        List<string> shippingDetail = new List<string>();
                        List<string> shippingDetailDate = new List<string>();
                        foreach (var shippingModel in pakageModel.ShippingModelList)
                        {
                            shippingDetail.Add(shippingModel.shippingDetailId);
                            shippingDetailDate.Add(shippingModel.shippingDate);
                        }
                        if (shippingDetail.Count > 0)
                        {
                            // Shipping models A (date d1) and B (date d2) give ShippingDetailId
                            // "A\r\nB" and ShippingDate "d1\r\nd2", in list order, so the two
                            // columns line up entry by entry.
                            shippingDetailId = string.Join("\r\n", shippingDetail.ToArray());
                            shippingDate = string.Join("\r\n", shippingDetailDate.ToArray());
                        }

                        // Each item becomes its own row, so an order with two packages of three
                        // items each adds six rows.
                        foreach (var itemModel in pakageModel.ItemModelList)
                        {
                            OrderCsv row = new OrderCsv();
                            row.OrderNumber = orderModel.orderNumber;
                            row.OrderProgress = orderModel.orderProgress;
                            row.SubStatusId = orderModel.subStatusId;
                            row.SubStatusName = orderModel.subStatusName;
                            row.OrderDatetime = orderModel.orderDatetime;
                            row.CancelDueDate = orderModel.cancelDueDate;
                            row.ShopOrderCfmDatetime = orderModel.shopOrderCfmDatetime;
                            row.OrderFixDatetime = orderModel.orderFixDatetime;
                            row.ShippingInstDatetime = orderModel.shippingInstDatetime;
                            row.ShippingCmplRptDatetime = orderModel.shippingCmplRptDatetime;
                            // SettlementModel, DeliveryModel, PointModel, OrdererModel and later
                            // SenderModel are read without a null check. If any of them is
                            // missing, a NullReferenceException leaves AddJson, and the rows
                            // already added for earlier items remain in outCsv.
                            row.SettlementMethod = orderModel.SettlementModel.settlementMethod;
                            row.CardPayType = orderModel.SettlementModel.cardPayType;
                            row.CardInstallmentDesc = orderModel.SettlementModel.cardInstallmentDesc;
                            row.DeliveryName = orderModel.DeliveryModel.deliveryName;
                            row.DeliveryClass = orderModel.DeliveryModel.deliveryClass;
                            row.OrderType = orderModel.orderType;
                            row.SeveralSenderFlag = orderModel.severalSenderFlag;
                            row.EqualSenderFlag = orderModel.equalSenderFlag;
                            row.IsolatedIslandFlag = orderModel.isolatedIslandFlag;
                            row.RakutenConfirmFlag = orderModel.rakutenConfirmFlag;
                            row.CautionDiaplayType = orderModel.cautionDisplayType;
                            row.cautionDisplayDetailType = orderModel.cautionDisplayDetailType;
                            row.RakutenMemberFlag = orderModel.rakutenMemberFlag;
                            row.ModifyFlag = orderModel.modifyFlag;
                            row.GoodsPrice = orderModel.goodsPrice;
                            row.GoodsTax = orderModel.goodsTax;
                            row.PostagePrice = orderModel.postagePrice;
                            row.DeliveryPrice = orderModel.deliveryPrice;
                            row.paymentCharge = orderModel.paymentCharge;
                            row.paymentChargeTaxRate = orderModel.paymentChargeTaxRate;
                            row.RequestPrice = orderModel.requestPrice;
                            row.TotalPrice = orderModel.totalPrice;
                            row.UsedPoint = orderModel.PointModel.usedPoint;
                            row.CouponAllTotalPrice = orderModel.couponAllTotalPrice;
                            row.CouponShopPrice = orderModel.couponShopPrice;
                            row.CouponOtherPrice = orderModel.couponOtherPrice;
                            row.OrdererZipCode1 = orderModel.OrdererModel.zipCode1;
                            row.OrdererZipCode2 = orderModel.OrdererModel.zipCode2;
                            row.OrdererPrefecture = orderModel.OrdererModel.prefecture;
                            row.OrdererCity = orderModel.OrdererModel.city;
                            row.OrdererSubAddress = orderModel.OrdererModel.subAddress;
                            row.OrdererFamilyName = orderModel.OrdererModel.familyName;
                            row.OrdererFirstName = orderModel.OrdererModel.firstName;
                            row.OrdererFamilyNameKana = orderModel.OrdererModel.familyNameKana;
                            row.OrdererFirstNameKana = orderModel.OrdererModel.firstNameKana;
                            row.OrdererPhoneNumber1 = orderModel.OrdererModel.phoneNumber1;
                            row.OrdererPhoneNumber2 = orderModel.OrdererModel.phoneNumber2;
                            row.OrdererPhoneNumber3 = orderModel.OrdererModel.phoneNumber3;
                            row.OrdererEmailAddress = orderModel.OrdererModel.emailAddress;
                            row.OrdererSex = orderModel.OrdererModel.sex;
                            row.ReserveNumber = orderModel.reserveNumber;
                            row.ReserveDeliveryCount = orderModel.reserveDeliveryCount;
                            row.PackageBascketId = pakageModel.basketId;
                            row.PackagePostagePrice = pakageModel.postagePrice;
                            row.PackageDeliveryPrice = pakageModel.deliveryPrice;
                            row.PackageGoodsTax = pakageModel.goodsTax;
                            row.PackageGoodsPrice = pakageModel.goodsPrice;
                            row.PackageTotalPrice = pakageModel.totalPRice;
                            row.PackageNoshi = pakageModel.noshi;
                            row.SenderZipCode1 = pakageModel.SenderModel.zipCode1;
                            row.SenderZipCode2 = pakageModel.SenderModel.zipCode2;
                            row.SenderPrefecture = pakageModel.SenderModel.prefecture;
                            row.SenderCity = pakageModel.SenderModel.city;
                            row.SenderSubAddress = pakageModel.SenderModel.subAddress;
                            row.SenderFamilyName = pakageModel.SenderModel.familyName;
                            row.SenderFirstName = pakageModel.SenderModel.firstName;
                            row.SenderFamilyNameKana = pakageModel.SenderModel.familyNameKana;
                            row.SenderFirstNameKana = pakageModel.SenderModel.firstNameKana;
                            row.SenderPhoneNumber1 = pakageModel.SenderModel.phoneNumber1;
                            row.SenderPhoneNumber2 = pakageModel.SenderModel.phoneNumber2;
                            row.SenderPhoneNumber3 = pakageModel.SenderModel.phoneNumber3;
                            row.ItemItemDetailId = itemModel.itemDetailId;
                            row.ItemItemId = itemModel.itemId;
                            row.ItemItemName = itemModel.itemName;
                            row.ItemItemNumber = itemModel.itemNumber;
                            row.ItemManageNumber = itemModel.manageNumber;
                            row.ItemPrice = itemModel.price;
                            row.ItemUnits = itemModel.units;
                            row.ItemIncludePostageFlag = itemModel.includePostageFlag;
                            row.ItemIncludeTaxFlag = itemModel.includeTaxFlag;
                            row.ItemIncludeCashOnDeliveryPostageFlag = itemModel.includeCashOnDeliveryPostageFlag;
                            row.ItemSelectedChoice = itemModel.selectedChoice;
                            row.ItemPointRate = itemModel.pointRate;
                            row.ItemDelvdateInfo = itemModel.delvdateInfo;
                            row.ItemInventoryType = itemModel.inventoryType;
                            // Wrapping is optional. When WrappingModel1 is null, its columns keep
                            // whatever OrderCsv gives them by default; otherwise, a title "Gift"
                            // with a name "Box" gives WrappingType1 "Gift:Box".
                            if (orderModel.WrappingModel1 != null)
                            {
                                row.WrappingTitle1 = orderModel.WrappingModel1.title;
                                row.WrappingName1 = orderModel.WrappingModel1.name;
                                row.WrappingPrice1 = orderModel.WrappingModel1.price;
                                row.WrappingIncludeTaxFlag1 = orderModel.WrappingModel1.includeTaxFlag;
                                row.WrappingType1 = orderModel.WrappingModel1.title + ":" + orderModel.WrappingModel1.name;
                            }
                            if (orderModel.WrappingModel2 != null)
                            {
                                row.WrappingTitle2 = orderModel.WrappingModel2.title;
                                row.WrappingName2 = orderModel.WrappingModel2.name;
                                row.WrappingPrice2 = orderModel.WrappingModel2.price;
                                row.WrappingIncludeTaxFlag2 = orderModel.WrappingModel2.includeTaxFlag;
                                row.WrappingType2 = orderModel.WrappingModel2.title + ":" + orderModel.WrappingModel2.name;
                            }
                            row.ShippingTerm = orderModel.shippingTerm;
                            row.DeliveryDate = orderModel.deliveryDate;
                            row.Operator = orderModel.@operator;
                            row.Memo = orderModel.memo;
                            row.MailPlugSentence = orderModel.mailPlugSentence;
                            row.GiftCheckFlag = orderModel.giftCheckFlag;
                            row.Remarks = orderModel.remarks;
                            row.CarrierCode = orderModel.carrierCode;
                            row.EmailCarrierCode = orderModel.emailCarrierCode;
                            row.AsurakuFlag = orderModel.asurakuFlag;
                            row.DrugFlag = orderModel.drugFlag;
                            row.DealFlag = orderModel.dealFlag;
                            row.MembershipType = orderModel.membershipType;
                            row.additionalFeeOccurAmountToUser = orderModel.additionalFeeOccurAmountToUser;
                            row.additionalFeeOccurAmountToShop = orderModel.additionalFeeOccurAmountToShop;
                            row.GoodsTax = orderModel.goodsTax;
                            row.paymentChargeTaxRate = orderModel.paymentChargeTaxRate;
                            if (orderModel.WrappingModel1 != null)
                            {
                                // The tax fields of each wrapping are read under the same null
                                // check as its other fields.
                                row.WrappingTaxRate1 = orderModel.WrappingModel1.taxRate;
                                row.WrappingTaxPrice1 = orderModel.WrappingModel1.taxPrince;
                            }
                            if (orderModel.WrappingModel2 != null)
                            {
                                row.WrappingTaxRate2 = orderModel.WrappingModel2.taxRate;
                                row.WrappingTaxPrice2 = orderModel.WrappingModel2.taxPrince;
                            }
                            row.PackageGoodsTax = pakageModel.goodsTax;
                            row.postageTaxRate = pakageModel.postageTaxRate;
                            row.deliveryTaxRate = pakageModel.deliveryTaxRate;
                            row.ItemTaxRate = itemModel.taxRate;
                            row.ItemPriceTaxIncl = itemModel.priceTaxIncl;
                            row.PackageDefaultDeliveryCompanyCode = pakageModel.defaultDeliveryCompanyCode;
                            row.ItemIsSingleItemShipping = itemModel.isSingleItemShipping;

                            // Each tax summary goes to a slot by exact string match: "0.1" to slot
                            // 1, "0.08" to slot 2 and "0" to slot 3. Any other spelling, such as
                            // "0.10", is dropped, and a later entry with the same rate overwrites
                            // an earlier one. TaxSummaryModelList must not be null.
                            orderModel.TaxSummaryModelList.ForEach(taxSummaryModel => {
                                switch (taxSummaryModel.taxRate)
                                {
                                    case "0.1":
                                        row.taxRate1 = taxSummaryModel.taxRate;
                                        row.reqPrice1 = taxSummaryModel.reqPrice;
                                        row.reqPriceTax1 = taxSummaryModel.reqPriceTax;
                                        row.totalPrice1 = taxSummaryModel.totalPrice;
                                        row.paymentCharge1 = taxSummaryModel.paymentCharge;
                                        row.couponPrice1 = taxSummaryModel.couponPrice;
                                        row.Point1 = taxSummaryModel.point;
                                        break;
                                    case "0.08":
                                        row.taxRate2 = taxSummaryModel.taxRate;
                                        row.reqPrice2 = taxSummaryModel.reqPrice;
                                        row.reqPriceTax2 = taxSummaryModel.reqPriceTax;
                                        row.totalPrice2 = taxSummaryModel.totalPrice;
                                        row.paymentCharge2 = taxSummaryModel.paymentCharge;
                                        row.couponPrice2 = taxSummaryModel.couponPrice;
                                        row.Point2 = taxSummaryModel.point;
                                        break;
                                    case "0":
                                        row.taxRate3 = taxSummaryModel.taxRate;
                                        row.reqPrice3 = taxSummaryModel.reqPrice;
                                        row.reqPriceTax3 = taxSummaryModel.reqPriceTax;
                                        row.totalPrice3 = taxSummaryModel.totalPrice;
                                        row.paymentCharge3 = taxSummaryModel.paymentCharge;
                                        row.couponPrice3 = taxSummaryModel.couponPrice;
                                        row.Point3 = taxSummaryModel.point;
                                        break;
                                }
                            });
                            // The same joined shipping strings are put on every item row of this
                            // package.
                            row.ShippingDetailId = shippingDetailId;
                            row.ShippingDate = shippingDate;


                            // Coupons are split by couponCapitalCode. Code "1" goes to the shop
                            // columns, and every other value, including null, goes to the other
                            // group.
                            if (orderModel.CouponModelList != null)
                            {
                                var shopCoupon_Code = new List<string>();
                                var shopCoupon_Name = new List<string>();
                                var rakutenCoupon_Code = new List<string>();
                                var rakutenCoupon_Name = new List<string>();
                                orderModel.CouponModelList.ForEach(couponModel =>
                                {
                                    if (couponModel.couponCapitalCode == "1")
                                    {
                                        shopCoupon_Code.Add(couponModel.couponCode);
                                        shopCoupon_Name.Add(couponModel.couponName);
                                    }
                                    else
                                    {
                                        rakutenCoupon_Code.Add(couponModel.couponCode);
                                        rakutenCoupon_Name.Add(couponModel.couponName);
                                    }
                                });
                                if (shopCoupon_Code.Count != 0)
                                {
                                    // Codes are joined with "/" and names with "/ ", so shop
                                    // coupons C1 and C2 named N1 and N2 give "C1/C2" and "N1/ N2".
                                    // A group with no coupons leaves its columns unset.
                                    row.shopCouponCode = string.Join("/", shopCoupon_Code);
                                    row.shopCouponName = string.Join("/ ", shopCoupon_Name);
                                }
                                if (rakutenCoupon_Code.Count != 0)
                                {
                                    row.rakutenCouponCode = string.Join("/", rakutenCoupon_Code);
                                    row.rakutenCouponName = string.Join("/ ", rakutenCoupon_Name);
                                }
                            }

                            // SkuModelList must not be null. When it holds several SKUs, each one
                            // overwrites the last, so the row keeps the values of the final SKU.
                            if (itemModel.SkuModelList.Count > 0)
                            {
                                itemModel.SkuModelList.ForEach(SkuModel => {
                                    row.SkuVariantId = SkuModel.variantId;
                                    row.SkuMerchantDefinedSkuId = SkuModel.merchantDefinedSkuId;
                                    row.SkuSkuInfo = SkuModel.skuInfo;
                                });
                            }
                            // A non-empty merchant-defined SKU id replaces the item number, so the
                            // number column shows the SKU's own id.
                            if (!Library.NullOrBlank(row.SkuMerchantDefinedSkuId))
                            {
                                row.ItemItemNumber = row.SkuMerchantDefinedSkuId;
                            }
                            // SKU info is put before the selected choice on its own line. SkuInfo
                            // "Red" with choice "Size:M" gives "Red\r\nSize:M"; SKU info alone
                            // gives "Red"; a choice alone stays as it was.
                            if (!Library.NullOrBlank(row.ItemSelectedChoice))
                            {
                                if (!Library.NullOrBlank(row.SkuSkuInfo))
                                {
                                    row.ItemSelectedChoice = row.SkuSkuInfo + "\r\n" + row.ItemSelectedChoice;
                                }
                            }
                            else
                            {
                                if (!Library.NullOrBlank(row.SkuSkuInfo))
                                {
                                    row.ItemSelectedChoice = row.SkuSkuInfo;
                                }
                            }

                            row.deliveryCertPrgFlag = orderModel.deliveryCertPrgFlag;
                            row.oneDayOperationFlag = orderModel.oneDayOperationFlag;
                            // The row is added only after all its fields are set, so a throw
                            // earlier in this body leaves no partial row for the current item.
                            outCsv.Add(row);
                        }
                    }
                }
            }

            /// <summary>
            /// JSONレスポンスをCSV出力配列に格納する (複数)
            /// </summary>
            /// <param name="responses">Rpayのレスポンス型</param>
            public void AddJson(List<getOrder> responses)
            {
                // Responses are processed in list order, so the rows follow the order of the
                // responses and then the API order within each one.
                foreach (getOrder res in responses)
                {
                    AddJson(res);
                }
            }

            /// <summary>
            /// GetOrderの出力配列をCSV出力する
            /// </summary>
            /// <param name="FilePath">出力先。省略時はデータフォルダのIF.OUT.GetOrder</param>
            /// <returns>出力行数</returns>
            public int ExportCsv(string FilePath = null)
            {
                //CSVファイルの確認
                var rpayLocalConfig = LocalConfig.ConfigLoad();
                // The encoding is chosen before the row count is checked, so an unknown encoding
                // name throws even when there is nothing to write.
                Encoding enc = null;
                if (rpayLocalConfig.Encoding != null)
                {
                    enc = Encoding.GetEncoding(rpayLocalConfig.Encoding);
                }
                else
                {
                    enc = Encoding.GetEncoding("shift_jis");
                }

                // With no collected rows, no file is written and -1 is returned, which sets this
                // case apart from a successful export, whose count is at least 1.
                if (outCsv.Count > 0)
                {
                    // The whole file is overwritten each time, at FilePath or else at DataDirectory
                    // joined with the IF.OUT.GetOrder name.
                    using (StreamWriter sw = new StreamWriter(FilePath ?? localConfig.DataDirectory + @"\" + IF.OUT.GetOrder, false, enc))
                    using (var csv = new CsvWriter(sw))
                    {
                        // The header columns come from OrderCsvMap, and every field is quoted.
                        csv.Configuration.HasHeaderRecord = true;
                        csv.Configuration.RegisterClassMap<OrderCsvMap>();
                        csv.Configuration.QuoteAllFields = true;

                        csv.WriteRecords(outCsv);
                    }
                    // The count covers every row collected since construction, not only those from
                    // the latest AddJson call.
                    return outCsv.Count;
                }

                return -1;
            }
        }
    }
}
