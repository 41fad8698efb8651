/*
 * Turns parsed CSV rows for several kinds of order update into nested string-keyed dictionaries
 * and lists, grouped by store. Each nested class owns one map from store id to a list of request
 * entries: a caller creates an instance, feeds rows through AddRow, then reads the map with
 * getAllStoreRequests. The store id is always the first six characters of the row's order number,
 * and a store's list is created on its first row and reused for later rows. Some classes add one
 * entry per row, ConfirmOrder packs order numbers into batches, and UpdateOrderShipping and
 * UpdateOrderSender merge later rows into entries already built for the same order and basket.
 * ToInt32 is a standalone helper that parses optional integers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RakutenPayLib
{
    /// <summary>
    /// Only groups the row-to-request builders and the ToInt32 helper; it holds no state of its
    /// own, so each builder instance keeps its rows separate from the others.
    /// </summary>
    public class CsvJsonConverter
    {
        /// <summary>
        /// Builds cancel entries with one dictionary per CSV row, so two rows with the same order
        /// number give two entries.
        /// </summary>
        public class CancelOrder
        {
            /// <summary>
            /// Maps the six-character store id to that store's entries in the order the rows were
            /// added.
            /// </summary>
            Dictionary<string, List<Dictionary<string, object>>> AllStoreRequests;
            public CancelOrder()
            {
                AllStoreRequests = new Dictionary<string, List<Dictionary<string, object>>>();
            }
            /// <summary>
            /// Returns the live map rather than a copy, so any AddRow call made later also changes
            /// what an earlier caller holds.
            /// </summary>
            public Dictionary<string, List<Dictionary<string, object>>> getAllStoreRequests()
            {
                return AllStoreRequests;
            }
            /// <summary>
            /// Requires a non-null OrderNumber of at least six characters; otherwise Substring
            /// throws before anything is stored.
            /// </summary>
            public void AddRow(Csv.In.CancelOrderCsv row)
            {
                // The store prefix is the first six characters, so "abcdef0001" and "abcdef0002"
                // share the list under "abcdef".
                string storeId = row.OrderNumber.Substring(0, 6);
                List<Dictionary<string, object>> storeRequest = new List<Dictionary<string, object>>();
                // Reuses the store's existing list so rows accumulate, and otherwise starts a
                // fresh one that is stored at the end of the method.
                if (AllStoreRequests.ContainsKey(storeId)) storeRequest = AllStoreRequests[storeId];
                Dictionary<string, object> OrderNumber = new Dictionary<string, object>();
                OrderNumber.Add("orderNumber", row.OrderNumber);
                // Optional fields are left out only when null, so an empty string is still sent as
                // a value.
                if (row.InventoryRestoreType != null) OrderNumber.Add("inventoryRestoreType", row.InventoryRestoreType);
                if (row.ChangeReasonDetailApply != null) OrderNumber.Add("changeReasonDetailApply", row.ChangeReasonDetailApply);
                storeRequest.Add(OrderNumber);
                // Writing the list back is what registers a new store; for an existing store it
                // reassigns the same list.
                AllStoreRequests[storeId] = storeRequest;
            }
        }

        /// <summary>
        /// Builds confirm entries in which each store's list holds dictionaries with a single
        /// "orderNumberList" key, each list capped at 100 order numbers.
        /// </summary>
        public class ConfirmOrder
        {
            Dictionary<string, List<Dictionary<string, object>>> AllStoreRequests;
            public ConfirmOrder()
            {
                AllStoreRequests = new Dictionary<string, List<Dictionary<string, object>>>();
            }
            public Dictionary<string, List<Dictionary<string, object>>> getAllStoreRequests()
            {
                return AllStoreRequests;
            }
            /// <summary>
            /// Appends the order number to the store's last batch while that batch has room, and
            /// otherwise opens a new batch. For example, 250 rows for one store give batches of
            /// 100, 100 and 50, and duplicate order numbers are not filtered.
            /// </summary>
            public void AddRow(Csv.In.ConfirmOrderCsv row)
            {
                string storeId = row.OrderNumber.Substring(0, 6);
                List<Dictionary<string, object>> storeRequest = new List<Dictionary<string, object>>();
                if (AllStoreRequests.ContainsKey(storeId)) storeRequest = AllStoreRequests[storeId];
                List<string> onl = new List<string>();
                // A store that already has entries must have at least one batch, so the last entry
                // is always the one that can still grow.
                if (storeRequest.Count > 0)
                {
                    // The cast holds because every entry this class creates stores a List<string>
                    // under "orderNumberList".
                    onl = (List<string>)storeRequest[storeRequest.Count - 1]["orderNumberList"];
                    // The count check keeps each batch at most 100 long: the 100th number still
                    // goes in, and the 101st opens a new batch.
                    if (onl.Count < 100)
                    {
                        onl.Add(row.OrderNumber);
                        storeRequest[storeRequest.Count - 1]["orderNumberList"] = onl;
                    }
                    else
                    {
                        // A full batch is left untouched and a new single-number batch is appended
                        // after it, which keeps the rows in order across batches.
                        onl = new List<string>() { row.OrderNumber };
                        Dictionary<string, object> OrderNumberList = new Dictionary<string, object>() { { "orderNumberList", onl } };
                        storeRequest.Add(OrderNumberList);

                    }
                }
                else
                {
                    // The store's first row always starts its first batch.
                    onl = new List<string>() { row.OrderNumber };
                    Dictionary<string, object> OrderNumberList = new Dictionary<string, object>() { { "orderNumberList", onl } };
                    storeRequest.Add(OrderNumberList);
                }                
                // Stores the list so that a newly seen store is registered; existing stores were
                // already changed in place.
                AllStoreRequests[storeId] = storeRequest;
            }
        }

        /// <summary>
        /// Parses an optional integer and uses null instead of throwing on bad input, e.g. "42"
        /// gives 42, while "abc", "" and "3000000000" (beyond Int32) all give null.
        /// </summary>
        public static Nullable<int> ToInt32(string s)
        {
            int v;
            // TryParse returns false on null or unparsable text, so no exception leaves this
            // method.
            if (Int32.TryParse(s, out v))
                return v;
            else
                return null;
        }

        /// <summary>
        /// Builds shipping updates nested as order, then basket, then shipping entries, and merges
        /// rows that share an order number and basket id instead of duplicating them.
        /// </summary>
        public class UpdateOrderShipping
        {
            Dictionary<string, List<Dictionary<string, object>>> AllStoreRequests;
            public UpdateOrderShipping()
            {
                AllStoreRequests = new Dictionary<string, List<Dictionary<string, object>>>();
            }
            public Dictionary<string, List<Dictionary<string, object>>> getAllStoreRequests()
            {
                return AllStoreRequests;
            }
            /// <summary>
            /// Takes one of three paths: a new order creates order, basket and shipping entry, a
            /// known order with a new basket adds a basket, and a known basket gets one more
            /// shipping entry. For example, rows (A,1), (A,1), (A,2), (B,3) give order A with
            /// basket 1 holding two shipping entries and basket 2 holding one, plus order B with
            /// basket 3.
            /// </summary>
            public void AddRow(Csv.In.UpdateOrderShippingCsv row)
            {
                string storeId = row.OrderNumber.Substring(0, 6);
                List<Dictionary<string, object>> storeRequest = new List<Dictionary<string, object>>();
                if (AllStoreRequests.ContainsKey(storeId)) storeRequest = AllStoreRequests[storeId];
                // Looks for the order only within this store's list; order numbers with the same
                // six-character prefix always land in the same list, so the search sees every
                // earlier row for that order.
                int orderIndex = storeRequest.FindIndex(
                  value => ((string)value["orderNumber"] == row.OrderNumber));
                // A negative index means no earlier row for this order exists in the store.
                if (orderIndex < 0) 
                {
                    Dictionary<string, object> OrderNamber = new Dictionary<string, object>();
                    OrderNamber.Add("orderNumber", row.OrderNumber);
                    Dictionary<string, object> BasketId = new Dictionary<string, object>();
                    Library.AddCsvValue("basketId", row.BasketId, ref BasketId);
                    // Shipping fields are placed directly, so every key is present even when its
                    // value is null, unlike the fields added through Library.AddCsvValue.
                    Dictionary<string, object> ShippingModel = new Dictionary<string, object>()
                        {
                            { "deliveryCompany", row.DeliveryCompany },
                            { "shippingDate", row.ShippingDate},
                            { "shippingDeleteFlag", row.ShippingDeleteFlag },
                            { "shippingDetailId", row.ShippingDetailId},
                            { "shippingNumber", row.ShippingNumber }
                        };

                    List<Dictionary<string, object>> ShippingModelList = new List<Dictionary<string, object>>();
                    ShippingModelList.Add(ShippingModel);
                    Library.AddCsvValue("ShippingModelList", ShippingModelList, ref BasketId);

                    List<Dictionary<string, object>> BasketIdModelList = new List<Dictionary<string, object>>();
                    BasketIdModelList.Add(BasketId);
                    // The order entry holds its baskets under "BasketidModelList", and the lookups
                    // below read that same key.
                    Library.AddCsvValue("BasketidModelList", BasketIdModelList, ref OrderNamber);
                    storeRequest.Add(OrderNamber);
                }
                else
                {
                    // Reuses the entry built by the first row for this order, so its baskets are
                    // extended in place.
                    Dictionary<string, object> order = storeRequest[orderIndex];
                    List<Dictionary<string, object>> basketModelList = (List<Dictionary<string, object>>)order["BasketidModelList"];
                    // Matches on basket id within this one order only, so the same basket id under
                    // another order is kept separate.
                    int basketIndex = basketModelList.FindIndex(
                    value => ((string)value["basketId"] == row.BasketId));
                    // A basket that is new to this order gets its own shipping list that starts
                    // with this row's shipping entry.
                    if (basketIndex < 0) 
                    {
                        Dictionary<string, object> BasketId = new Dictionary<string, object>();
                        Library.AddCsvValue("basketId", row.BasketId, ref BasketId);
                        Dictionary<string, object> ShippingModel = new Dictionary<string, object>()
                            {
                                { "deliveryCompany", row.DeliveryCompany },
                                { "shippingDate", row.ShippingDate},
                                { "shippingDeleteFlag", row.ShippingDeleteFlag },
                                { "shippingDetailId", row.ShippingDetailId},
                                { "shippingNumber", row.ShippingNumber }
                            };

                        List<Dictionary<string, object>> ShippingModelList = new List<Dictionary<string, object>>();
                        ShippingModelList.Add(ShippingModel);
                        Library.AddCsvValue("ShippingModelList", ShippingModelList, ref BasketId);

                        // Changes the list already stored in the order; the writes back below keep
                        // the same objects in place.
                        basketModelList.Add(BasketId);
                        Library.AddCsvValue("BasketidModelList", basketModelList, ref order);
                        storeRequest[orderIndex] = order;
                    }
                    else 
                    {
                        // An existing basket keeps its earlier shipping entries, and this row's
                        // entry is added after them.
                        Dictionary<string, object> currentBasket = basketModelList[basketIndex];
                        Dictionary<string, object> ShippingModel = new Dictionary<string, object>()
                            {
                                { "deliveryCompany", row.DeliveryCompany },
                                { "shippingDate", row.ShippingDate},
                                { "shippingDeleteFlag", row.ShippingDeleteFlag },
                                { "shippingDetailId", row.ShippingDetailId},
                                { "shippingNumber", row.ShippingNumber }
                            };
                        List<Dictionary<string, object>> ShippingModelList = new List<Dictionary<string, object>>();
                        // Falls back to a new list when the basket has no shipping list yet, so
                        // the append below never sees null.
                        if (currentBasket.ContainsKey("ShippingModelList")) ShippingModelList = (List<Dictionary<string, object>>)currentBasket["ShippingModelList"];
                        ShippingModelList.Add(ShippingModel);
                        Library.AddCsvValue("ShippingModelList", ShippingModelList, ref currentBasket);
                        basketModelList[basketIndex] = currentBasket;
                        Library.AddCsvValue("BasketidModelList", basketModelList, ref order);
                        storeRequest[orderIndex] = order;
                    }
                }

                // Registers the store's list, which matters only for the first row of a new store.
                AllStoreRequests[storeId] = storeRequest;
            }
        }

        /// <summary>
        /// Builds order-update requests from three CSV kinds: order rows create entries, package
        /// rows add baskets and items to them, and coupon rows add coupons. Order rows must be
        /// added before the package and coupon rows for the same order, because those rows are
        /// dropped when no matching order entry exists yet.
        /// </summary>
        public class UpdateOrderSender
        {
            Dictionary<string, List<Dictionary<string, object>>> AllStoreRequests;
            public UpdateOrderSender()
            {
                AllStoreRequests = new Dictionary<string, List<Dictionary<string, object>>>();
            }
            public Dictionary<string, List<Dictionary<string, object>>> getAllStoreRequests()
            {
                return AllStoreRequests;
            }
            /// <summary>
            /// The list overloads just feed each row to the matching single-row AddRow in list
            /// order, so the order-row list should be passed first.
            /// </summary>
            public void AddRow(List<Csv.In.UpdateOrderSender_OrderCsv> rows)
            {
                foreach (var row in rows) AddRow(row);
            }
            public void AddRow(List<Csv.In.UpdateOrderSender_PackageCsv> rows)
            {
                foreach (var row in rows) AddRow(row);
            }
            public void AddRow(List<Csv.In.UpdateOrderSender_CouponCsv> rows)
            {
                foreach (var row in rows) AddRow(row);
            }
            /// <summary>
            /// Adds a new order entry on every call without checking for duplicates; if an order
            /// number appears twice, later package and coupon lookups find only the first entry.
            /// </summary>
            public void AddRow(Csv.In.UpdateOrderSender_OrderCsv row)
            {
                string storeId = row.OrderNumber.Substring(0, 6);
                List<Dictionary<string, object>> storeRequest = new List<Dictionary<string, object>>();
                if (AllStoreRequests.ContainsKey(storeId)) storeRequest = AllStoreRequests[storeId];

                Dictionary<string, object> Order = new Dictionary<string, object>();

                // Every field goes through Library.AddCsvValue, which decides which row values
                // become keys.
                Library.AddCsvValue("orderNumber", row.OrderNumber, ref Order);
                Library.AddCsvValue("reductionReason", row.ReductionReason, ref Order);
                Library.AddCsvValue("taxRecalcFlag", row.TaxRecalcFlag, ref Order);
                Dictionary<string, object> Wrapping1 = new Dictionary<string, object>();
                Library.AddCsvValue("title", row.Wrapping1_Title, ref Wrapping1);
                Library.AddCsvValue("name", row.Wrapping1_Name, ref Wrapping1);
                Library.AddCsvValue("price", row.Wrapping1_Price, ref Wrapping1);
                Library.AddCsvValue("taxRate", row.Wrapping1_TaxRate, ref Wrapping1);
                Library.AddCsvValue("includeTaxFlag", row.Wrapping1_IncludeTaxFlag, ref Wrapping1);
                Library.AddCsvValue("deleteWrappingFlag", row.Wrapping1_DeleteWrappingFlag, ref Wrapping1);
                // Each wrapping dictionary is handed to AddCsvValue even when none of its fields
                // were added.
                Library.AddCsvValue("WrappingModel1", Wrapping1, ref Order);

                Dictionary<string, object> Wrapping2 = new Dictionary<string, object>();
                Library.AddCsvValue("title", row.Wrapping2_Title, ref Wrapping2);
                Library.AddCsvValue("name", row.Wrapping2_Name, ref Wrapping2);
                Library.AddCsvValue("price", row.Wrapping2_Price, ref Wrapping2);
                Library.AddCsvValue("taxRate", row.Wrapping2_TaxRate, ref Wrapping2);
                Library.AddCsvValue("includeTaxFlag", row.Wrapping2_IncludeTaxFlag, ref Wrapping2);
                Library.AddCsvValue("deleteWrappingFlag", row.Wrapping2_DeleteWrappingFlag, ref Wrapping2);
                Library.AddCsvValue("WrappingModel2", Wrapping2, ref Order);
                // Appending keeps the store's orders in row order, and the package and coupon
                // lookups search that order.
                storeRequest.Add(Order);
                AllStoreRequests[storeId] = storeRequest;
            }
            /// <summary>
            /// Attaches a package row to an order entry that already exists: a new basket id
            /// creates a package with sender, first item and optional SKU, and a known basket id
            /// adds one more item. Rows whose order is not found change nothing except registering
            /// the store.
            /// </summary>
            public void AddRow(Csv.In.UpdateOrderSender_PackageCsv row)
            {
                string storeId = row.OrderNumber.Substring(0, 6);
                List<Dictionary<string, object>> storeRequest = new List<Dictionary<string, object>>();
                if (AllStoreRequests.ContainsKey(storeId)) storeRequest = AllStoreRequests[storeId];
                Dictionary<string, object> Order = new Dictionary<string, object>();
                // The cast assumes each order entry holds its number as a string under
                // "orderNumber", as the order rows set it.
                int orderIndex = storeRequest.FindIndex(
                  value => ((string)value["orderNumber"] == row.OrderNumber));
                Dictionary<string, object> OrderInfo = orderIndex >= 0 ? storeRequest[orderIndex] : null;

                // OrderInfo is null exactly when this test fails, so it is dereferenced only
                // inside this branch.
                if (orderIndex >= 0)
                {
                    List<Dictionary<string, object>> PackageModelList = new List<Dictionary<string, object>>();
                    // The order's first package row starts an empty package list, and later rows
                    // reuse the stored one.
                    if (OrderInfo.ContainsKey("PackageModelList"))
                        PackageModelList = (List<Dictionary<string, object>>)OrderInfo["PackageModelList"];
                    else
                        PackageModelList = new List<Dictionary<string, object>>();

                    // Groups items by basket id within one order, so rows with the same order and
                    // basket add items to one package.
                    int packageIndex = PackageModelList.FindIndex(
                        value => ((string)value["basketId"] == row.BasketId));
                    if(packageIndex<0)
                    {
                        Dictionary<string, object> PackageModel = new Dictionary<string, object>();

                        // Package-level, sender and first-item fields are taken only from the row
                        // that creates the basket; later rows for that basket add items only.
                        Library.AddCsvValue("basketId", row.BasketId, ref PackageModel);
                        Library.AddCsvValue("postagePrice", row.PostagePrice, ref PackageModel);
                        Library.AddCsvValue("postageTaxRate", row.PostageTaxRate, ref PackageModel);
                        Library.AddCsvValue("deliveryPrice", row.DeliveryPrice, ref PackageModel);
                        Library.AddCsvValue("deliveryTaxRate", row.DeliveryTaxRate, ref PackageModel);
                        Library.AddCsvValue("goodsTax", row.GoodsTax, ref PackageModel);
                        Library.AddCsvValue("noshi", row.Noshi, ref PackageModel);
                        Library.AddCsvValue("packageDeleteFlag", row.PackageDeleteFlag, ref PackageModel);





                        // Sender details sit inside the package rather than in the order.
                        Dictionary<string, object> SenderModel = new Dictionary<string, object>();

                        Library.AddCsvValue("zipCode1", row.ZipCode1, ref SenderModel);
                        Library.AddCsvValue("zipCode2", row.ZipCode2, ref SenderModel);
                        Library.AddCsvValue("prefecture", row.Prefecture, ref SenderModel);
                        Library.AddCsvValue("city", row.City, ref SenderModel);
                        Library.AddCsvValue("subAddress", row.SubAddress, ref SenderModel);
                        Library.AddCsvValue("familyName", row.FamilyName, ref SenderModel);
                        Library.AddCsvValue("firstName", row.FirstName, ref SenderModel);
                        Library.AddCsvValue("familyNameKana", row.FamilyNameKana, ref SenderModel);
                        Library.AddCsvValue("firstNameKana", row.FirstNameKana, ref SenderModel);
                        Library.AddCsvValue("phoneNumber1", row.PhoneNumber1, ref SenderModel);
                        Library.AddCsvValue("phoneNumber2", row.PhoneNumber2, ref SenderModel);
                        Library.AddCsvValue("phoneNumber3", row.PhoneNumber3, ref SenderModel);

                        Library.AddCsvValue("SenderModel", SenderModel, ref PackageModel);

                        // The new package's item list starts with this row's item; later rows for
                        // the same basket append to it.
                        List<Dictionary<string, object>> ItemModelList = new List<Dictionary<string, object>>();
                        Dictionary<string, object> ItemModel = new Dictionary<string, object>();

                        Library.AddCsvValue("itemDetailId", row.ItemDetailId, ref ItemModel);
                        Library.AddCsvValue("itemName", row.ItemName, ref ItemModel);
                        Library.AddCsvValue("itemNumber", row.ItemNumber, ref ItemModel);
                        Library.AddCsvValue("price", row.Price, ref ItemModel);
                        Library.AddCsvValue("taxRate", row.TaxRate, ref ItemModel);
                        Library.AddCsvValue("units", row.Units, ref ItemModel);

                        Library.AddCsvValue("includePostageFlag", row.IncludePostageFlag, ref ItemModel);
                        Library.AddCsvValue("includeTaxFlag", row.IncludeTaxFlag, ref ItemModel);
                        Library.AddCsvValue("includeCashOnDeliveryPostageFlag", row.IncludeCashOnDeliveryPostageFlag, ref ItemModel);

                        Library.AddValue("selectedChoice", row.SelectedChoice, ref ItemModel);
                        Library.AddCsvValue("restoreInventoryFlag", row.RestoreInventoryFlag, ref ItemModel);

                        Library.AddCsvValue("deleteItemFlag", row.DeleteItemFlag, ref ItemModel);

                        // A SKU list with one entry is attached only when Library.NullOrBlank
                        // returns false for VariantId; otherwise the item has no SKU list.
                        if (!(Library.NullOrBlank(row.VariantId)))
                        {
                            List<Dictionary<string, object>> SkuModelList = new List<Dictionary<string, object>>();
                            Dictionary<string, object> SkuModel = new Dictionary<string, object>();
                            Library.AddCsvValue("variantId", row.VariantId, ref SkuModel);
                            Library.AddCsvValue("merchantDefinedSkuId", row.MerchantDefinedSkuId, ref SkuModel);
                            Library.AddCsvValue("skuInfo", row.SkuInfo, ref SkuModel);

                            SkuModelList.Add(SkuModel);
                            Library.AddCsvValue("SkuModelList", SkuModelList, ref ItemModel);
                        }

                        ItemModelList.Add(ItemModel);
                        Library.AddCsvValue("ItemModelList", ItemModelList, ref PackageModel);

                        PackageModelList.Add(PackageModel);
                    }
                    else
                    {
                        // The existing package must already hold "ItemModelList", since this index
                        // and cast fail when the key is missing.
                        Dictionary<string, object> BasketInfo = PackageModelList[packageIndex];
                        List<Dictionary<string, object>> ItemModelList = (List<Dictionary<string, object>>)BasketInfo["ItemModelList"];

                        Dictionary<string, object> ItemModel = new Dictionary<string, object>();

                        Library.AddCsvValue("itemDetailId", row.ItemDetailId, ref ItemModel);
                        Library.AddCsvValue("itemName", row.ItemName, ref ItemModel);
                        Library.AddCsvValue("itemNumber", row.ItemNumber, ref ItemModel);
                        Library.AddCsvValue("price", row.Price, ref ItemModel);
                        Library.AddCsvValue("taxRate", row.TaxRate, ref ItemModel);
                        Library.AddCsvValue("units", row.Units, ref ItemModel);

                        Library.AddCsvValue("includePostageFlag", row.IncludePostageFlag, ref ItemModel);
                        Library.AddCsvValue("includeTaxFlag", row.IncludeTaxFlag, ref ItemModel);
                        Library.AddCsvValue("includeCashOnDeliveryPostageFlag", row.IncludeCashOnDeliveryPostageFlag, ref ItemModel);

                        Library.AddCsvValue("selectedChoice", row.SelectedChoice, ref ItemModel);
                        Library.AddCsvValue("restoreInventoryFlag", row.RestoreInventoryFlag, ref ItemModel);

                        Library.AddCsvValue("deleteItemFlag", row.DeleteItemFlag, ref ItemModel);

                        if (!(Library.NullOrBlank(row.VariantId)))
                        {
                            List<Dictionary<string, object>> SkuModelList = new List<Dictionary<string, object>>();
                            Dictionary<string, object> SkuModel = new Dictionary<string, object>();
                            Library.AddCsvValue("variantId", row.VariantId, ref SkuModel);
                            Library.AddCsvValue("merchantDefinedSkuId", row.MerchantDefinedSkuId, ref SkuModel);
                            Library.AddCsvValue("skuInfo", row.SkuInfo, ref SkuModel);

                            SkuModelList.Add(SkuModel);
                            Library.AddCsvValue("SkuModelList", SkuModelList, ref ItemModel);
                        }
                        // Items keep row order within the basket; duplicate item rows are appended
                        // again rather than merged.
                        ItemModelList.Add(ItemModel);
                        Library.AddCsvValue("ItemModelList", ItemModelList, ref BasketInfo);
                        PackageModelList[packageIndex] = BasketInfo;
                    }

                    // Writes the package list back into the order, which is needed when it was
                    // created in this call for the order's first package.
                    Library.AddCsvValue("PackageModelList", PackageModelList, ref OrderInfo);
                    storeRequest[orderIndex] = OrderInfo;
                }
                // Registers the store even when the order was not found, so a store can appear
                // with only the entries made by earlier rows.
                AllStoreRequests[storeId] = storeRequest;
            }

            /// <summary>
            /// Appends one coupon dictionary per row to an existing order's "CouponModelList"; rows
            /// for unknown orders are ignored, the same as in the package path.
            /// </summary>
            public void AddRow(Csv.In.UpdateOrderSender_CouponCsv row)
            {
                string storeId = row.OrderNumber.Substring(0, 6);
                List<Dictionary<string, object>> storeRequest = new List<Dictionary<string, object>>();
                if (AllStoreRequests.ContainsKey(storeId)) storeRequest = AllStoreRequests[storeId];
                int orderIndex = storeRequest.FindIndex(
                  value => ((string)value["orderNumber"] == row.OrderNumber));
                Dictionary<string, object> OrderInfo = orderIndex >= 0 ? storeRequest[orderIndex] : null;

                // As in the package path, OrderInfo is non-null only when this is true.
                if (orderIndex >= 0)
                {
                    Dictionary<string, object> CouponModel = new Dictionary<string, object>();

                    Library.AddCsvValue("couponCode", row.CouponCode, ref CouponModel);
                    Library.AddCsvValue("couponPrice", row.CouponPrice, ref CouponModel);
                    Library.AddCsvValue("couponUnit", row.CouponUnit, ref CouponModel);
                    Library.AddCsvValue("itemId", row.ItemId, ref CouponModel);

                    List<Dictionary<string, object>> CouponModelList = new List<Dictionary<string, object>>();
                    // The first coupon for an order starts a new list, and later coupons for that
                    // order append to it in row order.
                    if (OrderInfo.ContainsKey("CouponModelList"))
                        CouponModelList = (List<Dictionary<string, object>>)OrderInfo["CouponModelList"];
                    
                    CouponModelList.Add(CouponModel);
                    Library.AddCsvValue("CouponModelList", CouponModelList, ref OrderInfo);
                    storeRequest[orderIndex] = OrderInfo;
                }
                // Stores the list so a store seen here for the first time is registered even when
                // the coupon was dropped.
                AllStoreRequests[storeId] = storeRequest;
            }
        }

        /// <summary>
        /// Builds delivery updates, one entry per row, with no merging of rows that share an order
        /// number.
        /// </summary>
        public class UpdateOrderDelivery
        {
            Dictionary<string, List<Dictionary<string, object>>> AllStoreRequests;
            public UpdateOrderDelivery()
            {
                AllStoreRequests = new Dictionary<string, List<Dictionary<string, object>>>();
            }
            public Dictionary<string, List<Dictionary<string, object>>> getAllStoreRequests()
            {
                return AllStoreRequests;
            }
            /// <summary>
            /// Requires an order number of at least six characters, like every AddRow in this file.
            /// </summary>
            public void AddRow(Csv.In.UpdateOrderDeliveryCsv row)
            {
                string storeId = row.OrderNumber.Substring(0, 6);
                List<Dictionary<string, object>> storeRequest = new List<Dictionary<string, object>>();
                if (AllStoreRequests.ContainsKey(storeId)) storeRequest = AllStoreRequests[storeId];

                Dictionary<string, object> Order = new Dictionary<string, object>();

                Order.Add("orderNumber", row.OrderNumber);
                // deliveryName is left out only when null; an empty string is still included.
                if (row.DeliveryName != null) Order.Add("deliveryName", row.DeliveryName);

                storeRequest.Add(Order);
                AllStoreRequests[storeId] = storeRequest;
            }
        }


        /// <summary>
        /// Builds orderer updates, one entry per row, each with a nested orderer dictionary.
        /// </summary>
        public class UpdateOrderOrderer
        {
            Dictionary<string, List<Dictionary<string, object>>> AllStoreRequests;
            public UpdateOrderOrderer()
            {
                AllStoreRequests = new Dictionary<string, List<Dictionary<string, object>>>();
            }
            public Dictionary<string, List<Dictionary<string, object>>> getAllStoreRequests()
            {
                return AllStoreRequests;
            }
            /// <summary>
            /// Only fields that are non-null are copied into the entry, so a blank CSV cell reaches
            /// the request when the reader gives an empty string and is left out when it gives
            /// null.
            /// </summary>
            public void AddRow(Csv.In.UpdateOrderOrdererCsv row)
            {
                string storeId = row.OrderNumber.Substring(0, 6);
                List<Dictionary<string, object>> storeRequest = new List<Dictionary<string, object>>();
                if (AllStoreRequests.ContainsKey(storeId)) storeRequest = AllStoreRequests[storeId];

                Dictionary<string, object> Order = new Dictionary<string, object>();

                Order.Add("orderNumber", row.OrderNumber);
                if (row.ReductionReason != null) Order.Add("reductionReason", row.ReductionReason);

                // Each non-null field is added to a fresh dictionary, so Add never sees a
                // duplicate key.
                Dictionary<string, object> OrdererModel = new Dictionary<string, object>();
                if (row.ZipCode1 != null) OrdererModel.Add("zipCode1", row.ZipCode1);
                if (row.ZipCode2 != null) OrdererModel.Add("zipCode2", row.ZipCode2);
                if (row.Prefecture != null) OrdererModel.Add("prefecture", row.Prefecture);
                if (row.City != null) OrdererModel.Add("city", row.City);
                if (row.SubAddress != null) OrdererModel.Add("subAddress", row.SubAddress);
                if (row.FamilyName != null) OrdererModel.Add("familyName", row.FamilyName);
                if (row.FirstName != null) OrdererModel.Add("firstName", row.FirstName);
                if (row.FamilyNameKana != null) OrdererModel.Add("familyNameKana", row.FamilyNameKana);
                if (row.FirstNameKana != null) OrdererModel.Add("firstNameKana", row.FirstNameKana);
                if (row.PhoneNumber1 != null) OrdererModel.Add("phoneNumber1", row.PhoneNumber1);
                if (row.PhoneNumber2 != null) OrdererModel.Add("phoneNumber2", row.PhoneNumber2);
                if (row.PhoneNumber3 != null) OrdererModel.Add("phoneNumber3", row.PhoneNumber3);
                if (row.EmailAddress != null) OrdererModel.Add("emailAddress", row.EmailAddress);
                if (row.Sex != null) OrdererModel.Add("sex", row.Sex);
                if (row.BirthYear != null) OrdererModel.Add("birthYear", row.BirthYear);
                if (row.BirthMonth != null) OrdererModel.Add("birthMonth", row.BirthMonth);
                if (row.BirthDay != null) OrdererModel.Add("birthDay", row.BirthDay);
                // "OrdererModel" is always attached, even when every orderer field was null and
                // the dictionary is empty.
                Order.Add("OrdererModel", OrdererModel);

                storeRequest.Add(Order);
                AllStoreRequests[storeId] = storeRequest;
            }
        }

        /// <summary>
        /// Builds remarks updates, one entry per row, holding the gift-check and remarks fields
        /// when present.
        /// </summary>
        public class UpdateOrderRemarks
        {
            Dictionary<string, List<Dictionary<string, object>>> AllStoreRequests;
            public UpdateOrderRemarks()
            {
                AllStoreRequests = new Dictionary<string, List<Dictionary<string, object>>>();
            }
            public Dictionary<string, List<Dictionary<string, object>>> getAllStoreRequests()
            {
                return AllStoreRequests;
            }
            /// <summary>
            /// Each row adds a separate entry, so repeated order numbers produce repeated entries
            /// in the store's list.
            /// </summary>
            public void AddRow(Csv.In.UpdateOrderRemarksCsv row)
            {
                string storeId = row.OrderNumber.Substring(0, 6);
                List<Dictionary<string, object>> storeRequest = new List<Dictionary<string, object>>();
                if (AllStoreRequests.ContainsKey(storeId)) storeRequest = AllStoreRequests[storeId];

                Dictionary<string, object> Order = new Dictionary<string, object>();

                Order.Add("orderNumber", row.OrderNumber);
                // Null fields are omitted, so an entry may hold only its order number.
                if (row.GiftCheck != null) Order.Add("giftCheck", row.GiftCheck);
                if (row.Remarks != null) Order.Add("remarks", row.Remarks);


                storeRequest.Add(Order);
                AllStoreRequests[storeId] = storeRequest;
            }
        }

        /// <summary>
        /// Builds memo and status updates, one entry per row, carrying only the fields the row
        /// supplies.
        /// </summary>
        public class UpdateOrderMemo
        {
            Dictionary<string, List<Dictionary<string, object>>> AllStoreRequests;
            public UpdateOrderMemo()
            {
                AllStoreRequests = new Dictionary<string, List<Dictionary<string, object>>>();
            }
            public Dictionary<string, List<Dictionary<string, object>>> getAllStoreRequests()
            {
                return AllStoreRequests;
            }
            /// <summary>
            /// Follows the same store grouping as the other builders: a six-character prefix, a
            /// list created on first use, and one entry appended per row.
            /// </summary>
            public void AddRow(Csv.In.UpdateOrderMemoCsv row)
            {
                string storeId = row.OrderNumber.Substring(0, 6);
                List<Dictionary<string, object>> storeRequest = new List<Dictionary<string, object>>();
                if (AllStoreRequests.ContainsKey(storeId)) storeRequest = AllStoreRequests[storeId];

                Dictionary<string, object> Order = new Dictionary<string, object>();

                Order.Add("orderNumber", row.OrderNumber);

                // Each optional field is added only when non-null, so a row with only an order
                // number yields an entry with that single key.
                if (row.SubStatusId != null) Order.Add("subStatusId", row.SubStatusId);
                if (row.DeliveryClass != null) Order.Add("deliveryClass", row.DeliveryClass);
                if (row.DeliveryDate != null) Order.Add("deliveryDate", row.DeliveryDate);
                if (row.ShippingTerm != null) Order.Add("shippingTerm", row.ShippingTerm);
                if (row.Memo != null) Order.Add("memo", row.Memo);
                if (row.Operator != null) Order.Add("operator", row.Operator);
                if (row.MailPlugSentence != null) Order.Add("mailPlugSentence", row.MailPlugSentence);

                storeRequest.Add(Order);
                AllStoreRequests[storeId] = storeRequest;
            }
        }
    }
}
