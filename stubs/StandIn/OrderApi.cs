// Stand-in for the order API (RakutenPayLib ApiEndpoint: POST /es/2.0/order/<name>/). Each request's
// "Authorization: ESA base64(serviceSecret:licenseKey)" is checked against the shop (the first six
// characters of an order number are its shop id); orders are kept as JSON objects in the shape of
// ResponseJson.getOrder's OrderModel and changed in memory, so a later getOrder shows every change.
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

/// <summary>
/// The last path segment picks a handler from Handlers, which builds the reply from the shared
/// state; updates change a deep copy of an order and swap it in only when every check passes.
/// </summary>
public static class OrderApi
{
    /// <summary>One request: the state, the authenticated shop and the request body.</summary>
    record Call(State St, JsonObject Shop, JsonObject Body, string Name)
    {
        /// <summary>
        /// Find and SearchOrder keep to this shop by requiring an order number to start with this
        /// id followed by a hyphen.
        /// </summary>
        public string ShopId => J.Text(Shop["shopId"]);

        /// <summary>An order of this shop, or null.</summary>
        public JsonObject Find(string number) => number != null && number.StartsWith(ShopId + "-")
            ? St.Objects("orders").FirstOrDefault(o => J.Text(o["orderNumber"]) == number) : null;

        /// <summary>
        /// Puts the new object at the old one's position; old must still be in the list, which
        /// holds because Find, the change and this call all run under one lock.
        /// </summary>
        public void Replace(JsonObject old, JsonObject now)
        {
            var orders = St.List("orders");
            orders[orders.IndexOf(old)] = now;
        }

        /// <summary>
        /// The code joins the handler name, split at each lower-to-upper letter pair and
        /// upper-cased, with type and a three-digit code: updateOrderMemo, ERROR and 2 give
        /// ORDER_EXT_API_UPDATE_ORDER_MEMO_ERROR_002.
        /// </summary>
        public JsonObject Msg(string type, int code, string message, string orderNumber = null)
        {
            var m = new JsonObject
            {
                ["messageType"] = type,
                ["messageCode"] = $"ORDER_EXT_API_{Regex.Replace(Name, "([a-z])([A-Z])", "$1_$2").ToUpperInvariant()}_{type}_{code:D3}",
                ["message"] = message,
            };
            if (orderNumber != null) m["orderNumber"] = orderNumber;
            return m;
        }
    }

    // Order progress values each update accepts (100 new, 200 processing, 300 awaiting shipment,
    // 400 change confirmation, 500 shipped, 600 payment processing, 700 payment done, 800 cancel pending, 900 cancelled).
    static readonly int[] BeforeShipping = [100, 200, 300, 400];
    static readonly int[] AfterShipping = [500, 600, 700];
    static readonly int[] NotCancelled = [100, 200, 300, 400, 500, 600, 700, 800];
    /// <summary>
    /// Shipping starts at 300, so new and processing orders are refused, and goes on past 500 so
    /// shipments can still be edited after the order is shipped.
    /// </summary>
    static readonly int[] Shippable = [300, 400, 500, 600, 700];
    static readonly int[] Open = [100, 200, 300, 400, 500, 600, 700];

    /// <summary>
    /// Looked up with the route name as given, so names are case-sensitive; a name not listed here
    /// gets 404 before the body is read.
    /// </summary>
    static readonly Dictionary<string, Func<Call, JsonObject>> Handlers = new()
    {
        ["searchOrder"] = SearchOrder,
        ["getOrder"] = GetOrder,
        ["getPayment"] = GetPayment,
        ["getSubStatusList"] = c => new JsonObject
        {
            ["MessageModelList"] = new JsonArray(c.Msg("INFO", 101, "サブステータス一覧を取得しました")),
            ["StatusModelList"] = c.Shop["StatusModelList"]?.DeepClone() ?? new JsonArray(),
        },
        ["confirmOrder"] = c => Messages(c, Numbers(c.Body["orderNumberList"]).Select(n => Update(c, n, [100], o =>
        {
            // Each listed number is handled on its own, so a bad number gets its own error while
            // the rest are confirmed; only new (100) orders move, straight to 300.
            o["orderProgress"] = 300;
            o["shopOrderCfmDatetime"] = J.Now();
            return null;
        }))),
        ["cancelOrder"] = c => Single(c, BeforeShipping, Cancel),
        ["cancelOrderAfterShipping"] = c => Single(c, AfterShipping, Cancel),
        ["updateOrderDelivery"] = c => Single(c, BeforeShipping, o =>
        {
            if (c.Body["deliveryName"] is JsonNode name) Child(o, "DeliveryModel")["deliveryName"] = name.DeepClone();
            return null;
        }),
        ["updateOrderMemo"] = c => Single(c, NotCancelled, o => Memo(c, o)),
        ["updateOrderOrderer"] = c => Single(c, Open, o =>
        {
            if (c.Body["OrdererModel"] is JsonObject orderer) J.MergeValues(Child(o, "OrdererModel"), orderer);
            return null;
        }),
        ["updateOrderRemarks"] = c => Single(c, Open, o =>
        {
            // The request key giftCheck is stored in the order as giftCheckFlag.
            if (c.Body["giftCheck"] is JsonNode gift) o["giftCheckFlag"] = gift.DeepClone();
            if (c.Body["remarks"] is JsonNode remarks) o["remarks"] = remarks.DeepClone();
            return null;
        }),
        ["updateOrderSender"] = c => Single(c, BeforeShipping, o => Sender(c, o)),
        ["updateOrderShipping"] = UpdateShipping,
    };

    public static void Map(WebApplication app, State st)
    {
        app.MapPost("/es/2.0/order/{name}", async (string name, HttpRequest req) =>
        {
            if (!Handlers.TryGetValue(name, out var handler)) return Results.NotFound();
            // When J.Parse gives null, the body becomes an empty object, so handlers see absent
            // keys instead of a null body.
            var body = J.Parse(await new StreamReader(req.Body).ReadToEndAsync()) ?? new JsonObject(J.Options);
            // One lock over authentication and the handler keeps concurrent requests from
            // interleaving between Find and Replace on the shared order list.
            lock (st.Gate)
            {
                var shop = Authenticate(st, body, req.Headers.Authorization.ToString());
                // A credential failure still goes out through J.Reply, as a Results object with an
                // error code in place of MessageModelList.
                if (shop == null)
                    return J.Reply(new JsonObject
                    {
                        ["Results"] = new JsonObject { ["errorCode"] = "ES01-01", ["message"] = "認証に失敗しました (serviceSecret / licenseKey)" },
                    });
                return J.Reply(handler(new Call(st, shop, body, name)));
            }
        });
    }

    /// <summary>
    /// The shop of the request's first order number (its first six characters), or with no order
    /// number the shop whose secret and key match; null when the ESA credentials do not match it.
    /// </summary>
    static JsonObject Authenticate(State st, JsonObject body, string header)
    {
        // Stays null when the header lacks the case-sensitive "ESA " prefix or the rest is not
        // valid base64, and null never matches. For example, ESA followed by base64 of s1:k1
        // matches a shop with serviceSecret s1 and licenseKey k1.
        string credential = null;
        if (header.StartsWith("ESA ", StringComparison.Ordinal))
            try { credential = Encoding.UTF8.GetString(Convert.FromBase64String(header[4..].Trim())); }
            catch (FormatException) { }
        bool Matches(JsonObject s) => credential == J.Text(s["serviceSecret"]) + ":" + J.Text(s["licenseKey"]);

        // Only the first number decides the shop, taken from orderNumberList before orderNumber;
        // numbers of another shop are later refused by Find as not existing.
        var first = Numbers(body["orderNumberList"]).Concat(Numbers(body["orderNumber"])).FirstOrDefault();
        // Requests without a number, such as searchOrder or getSubStatusList, get the first shop
        // whose secret and key match.
        if (first == null) return st.Objects("shops").FirstOrDefault(Matches);
        // The length test keeps the range from throwing on numbers shorter than six characters;
        // such a number finds no shop.
        var shop = st.Objects("shops").FirstOrDefault(s => first.Length >= 6 && J.Text(s["shopId"]) == first[..6]);
        return shop != null && Matches(shop) ? shop : null;
    }

    /// <summary>
    /// Accepts an array or a single value, so orderNumber and orderNumberList are read alike; array
    /// items whose text is null are dropped, and objects or a missing key give no numbers.
    /// </summary>
    static IEnumerable<string> Numbers(JsonNode n) => n switch
    {
        JsonArray a => a.Select(J.Text).Where(s => s != null),
        JsonValue v when J.Text(v) is string s => [s],
        _ => [],
    };

    static int Progress(JsonObject o) => (int)J.Num(o["orderProgress"]);

    /// <summary>The child object under key, created when missing.</summary>
    static JsonObject Child(JsonObject o, string key) => o[key] as JsonObject ?? (JsonObject)(o[key] = new JsonObject(J.Options));

    static JsonObject Messages(Call c, IEnumerable<JsonObject> messages)
    {
        var list = new JsonArray(messages.ToArray<JsonNode>());
        // A request that names no order gets one ERROR 3 message, so the list is never empty.
        if (list.Count == 0) list.Add(c.Msg("ERROR", 3, "orderNumber / orderNumberList が指定されていません"));
        return new JsonObject { ["MessageModelList"] = list };
    }

    /// <summary>
    /// Applies change to a copy of the order when the order exists in this shop and its progress is
    /// allowed; the copy replaces the order only when change returns no error text.
    /// </summary>
    static JsonObject Update(Call c, string number, int[] allowed, Func<JsonObject, string> change)
    {
        // Checks run in order: an unknown number or another shop's order gives code 1, a
        // disallowed progress code 2, an error text from change code 3, and success INFO 101.
        var order = c.Find(number);
        if (order == null) return c.Msg("ERROR", 1, $"注文番号が存在しません: {number}", number);
        if (!allowed.Contains(Progress(order)))
            return c.Msg("ERROR", 2, $"ステータス {Progress(order)} の注文には実行できません: {number}", number);
        // Working on a copy means a change that fails part way, such as Sender after removing a
        // package, leaves the stored order untouched.
        var copy = (JsonObject)order.DeepClone();
        var error = change(copy);
        if (error != null) return c.Msg("ERROR", 3, error, number);
        c.Replace(order, copy);
        return c.Msg("INFO", 101, $"更新しました: {number}", number);
    }

    /// <summary>Updates that carry one order in "orderNumber".</summary>
    static JsonObject Single(Call c, int[] allowed, Func<JsonObject, string> change) =>
        Messages(c, Numbers(c.Body["orderNumber"]).Take(1).Select(n => Update(c, n, allowed, change)));

    static string Cancel(JsonObject o)
    {
        o["orderProgress"] = 900;
        return null;
    }

    static JsonObject SearchOrder(Call c)
    {
        var b = c.Body;
        var page = b["PaginationRequestModel"] as JsonObject;
        // Page size defaults to 30 and is clamped to 1..1000, so 0 becomes 1 and 5000 becomes
        // 1000; the page number defaults to 1 and is never below it.
        int amount = (int)Math.Clamp(page?["requestRecordsAmount"] is JsonNode a ? J.Num(a) : 30, 1, 1000);
        int requestPage = (int)Math.Max(page?["requestPage"] is JsonNode p ? J.Num(p) : 1, 1);
        var result = new JsonObject();
        // Both times must parse; otherwise the reply holds only the error message, with no
        // orderNumberList or pagination.
        if (!J.TryTime(J.Text(b["startDatetime"]), out var start) || !J.TryTime(J.Text(b["endDatetime"]), out var end))
        {
            result["MessageModelList"] = new JsonArray(c.Msg("ERROR", 3, "startDatetime / endDatetime は yyyy-MM-ddTHH:mm:ss+0900 で指定してください"));
            return result;
        }
        // dateType: 1 order date, 2 shop confirmation, 3 order fixed, 4 shipping instructed, 5 shipment reported
        var field = (int)J.Num(b["dateType"]) switch
        {
            2 => "shopOrderCfmDatetime", 3 => "orderFixDatetime", 4 => "shippingInstDatetime", 5 => "shippingCmplRptDatetime", _ => "orderDatetime",
        };
        // A missing or empty orderProgressList means every progress matches; any dateType other
        // than 2 to 5 reads orderDatetime.
        var progress = (b["orderProgressList"] as JsonArray)?.Select(n => (int)J.Num(n)).ToHashSet() ?? [];
        // Orders without a readable time in the chosen field are left out; the window includes
        // both ends, and sorting by time and then by number keeps pages stable between calls.
        var found = c.St.Objects("orders")
            .Where(o => J.Text(o["orderNumber"])?.StartsWith(c.ShopId + "-") == true)
            .Where(o => progress.Count == 0 || progress.Contains(Progress(o)))
            .Select(o => (o, ok: J.TryTime(J.Text(o[field]), out var t), t))
            .Where(x => x.ok && x.t >= start && x.t <= end)
            .OrderBy(x => x.t).ThenBy(x => J.Text(x.o["orderNumber"]))
            .Select(x => J.Text(x.o["orderNumber"])).ToList();
        result["MessageModelList"] = new JsonArray(c.Msg("INFO", 101, $"{found.Count} 件の注文が見つかりました"));
        // Page n starts at entry (n-1)*amount: page 2 with 30 per page skips 30 and takes up to
        // 30; a page past the end gives an empty list.
        result["orderNumberList"] = new JsonArray(found.Skip((requestPage - 1) * amount).Take(amount).Select(n => (JsonNode)n).ToArray());
        // totalPages rounds up: 61 orders at 30 per page give (61+29)/30 = 3, and no orders give
        // 0.
        result["PaginationResponseModel"] = new JsonObject
        {
            ["totalRecordsAmount"] = found.Count,
            ["totalPages"] = (found.Count + amount - 1) / amount,
            ["requestPage"] = requestPage,
        };
        return result;
    }

    static JsonObject GetOrder(Call c)
    {
        var messages = new JsonArray();
        var orders = new JsonArray();
        var numbers = Numbers(c.Body["orderNumberList"]).ToList();
        if (numbers.Count == 0) messages.Add(c.Msg("ERROR", 3, "orderNumberList が指定されていません"));
        // Found orders are returned even when other numbers fail; each is deep-cloned because a
        // JsonNode that already sits in the state cannot be added to a second parent.
        foreach (var n in numbers)
            if (c.Find(n) is JsonObject o) orders.Add(o.DeepClone());
            else messages.Add(c.Msg("ERROR", 1, $"注文番号が存在しません: {n}", n));
        return new JsonObject { ["MessageModelList"] = messages, ["OrderModelList"] = orders };
    }

    static JsonObject GetPayment(Call c)
    {
        // Only the first number is used; the order must belong to the shop, but a missing payment
        // record just gives an empty PaymentModelList.
        var number = Numbers(c.Body["orderNumber"]).FirstOrDefault();
        if (c.Find(number) == null)
            return new JsonObject { ["MessageModelList"] = new JsonArray(c.Msg("ERROR", 1, $"注文番号が存在しません: {number}", number)) };
        var payment = c.St.Objects("payments").FirstOrDefault(p => J.Text(p["orderNumber"]) == number);
        return new JsonObject
        {
            ["MessageModelList"] = new JsonArray(c.Msg("INFO", 101, $"決済情報を取得しました: {number}", number)),
            ["OrderModel"] = new JsonObject
            {
                ["orderNumber"] = number,
                ["PaymentModelList"] = payment?["PaymentModelList"]?.DeepClone() ?? new JsonArray(),
            },
        };
    }

    /// <summary>updateOrderMemo: sub-status (by id from the shop's list), delivery class and date, shipping term, memo, operator, mail text.</summary>
    static string Memo(Call c, JsonObject o)
    {
        var b = c.Body;
        // A blank subStatusId clears both sub-status fields, since sub is then null; a non-blank
        // id not found in any of the shop's status groups is an error.
        if (b["subStatusId"] is JsonNode id)
        {
            var sub = J.Objects(c.Shop["StatusModelList"]).SelectMany(s => J.Objects(s["SubStatusModelList"]))
                .FirstOrDefault(s => J.Text(s["subStatusId"]) == J.Text(id));
            if (sub == null && !J.Blank(id)) return $"サブステータスIDが存在しません: {J.Text(id)}";
            o["subStatusId"] = sub?["subStatusId"]?.DeepClone();
            o["subStatusName"] = sub?["subStatusName"]?.DeepClone();
        }
        if (b["deliveryClass"] is JsonNode cls) Child(o, "DeliveryModel")["deliveryClass"] = cls.DeepClone();
        // Keys absent from the body, or sent as JSON null (which reads as a null JsonNode), are
        // skipped, so this update cannot clear these fields.
        foreach (var key in new[] { "deliveryDate", "shippingTerm", "memo", "operator", "mailPlugSentence" })
            if (b[key] is JsonNode v) o[key] = v.DeepClone();
        return null;
    }

    /// <summary>
    /// updateOrderSender: wrappings, packages (by basketId: values, sender, items by itemDetailId
    /// with their SKUs, delete flags) and coupons (by couponCode); then the totals are summed again.
    /// </summary>
    static string Sender(Call c, JsonObject o)
    {
        var b = c.Body;
        // deleteWrappingFlag 1 removes the wrapping; any other value merges the request into the
        // stored wrapping, which is created when missing.
        foreach (var key in new[] { "WrappingModel1", "WrappingModel2" })
            if (b[key] is JsonObject w)
                if (J.Text(w["deleteWrappingFlag"]) == "1") o[key] = null;
                else J.MergeValues(Child(o, key), w);

        // When the order has no package list, this is a new array not attached to the order, so
        // the update always ends in an error: an unknown basketId or no packages left.
        var packages = o["PackageModelList"] as JsonArray ?? [];
        foreach (var p in J.Objects(b["PackageModelList"]))
        {
            var pkg = J.Objects(packages).FirstOrDefault(x => J.Text(x["basketId"]) == J.Text(p["basketId"]));
            if (pkg == null) return $"basketId が存在しません: {J.Text(p["basketId"])}";
            if (J.Text(p["packageDeleteFlag"]) == "1") { packages.Remove(pkg); continue; }
            J.MergeValues(pkg, p, "basketId", "packageDeleteFlag");
            if (p["SenderModel"] is JsonObject s) J.MergeValues(Child(pkg, "SenderModel"), s);
            var items = pkg["ItemModelList"] as JsonArray ?? (JsonArray)(pkg["ItemModelList"] = new JsonArray());
            foreach (var i in J.Objects(p["ItemModelList"]))
            {
                // Items match by itemDetailId only when the request gives one; an entry without
                // one becomes a new item, or is skipped when it carries deleteItemFlag 1, since
                // Remove(null) finds nothing.
                var item = J.Objects(items).FirstOrDefault(x => !J.Blank(i["itemDetailId"]) && J.Text(x["itemDetailId"]) == J.Text(i["itemDetailId"]));
                if (item == null && !J.Blank(i["itemDetailId"])) return $"itemDetailId が存在しません: {J.Text(i["itemDetailId"])}";
                if (J.Text(i["deleteItemFlag"]) == "1") { items.Remove(item); continue; }
                if (item == null)
                {
                    // A new item id is one more than the highest itemDetailId in the stored
                    // orders, or 1 when there is none.
                    var next = c.St.Objects("orders").SelectMany(x => J.Objects(x["PackageModelList"])).SelectMany(x => J.Objects(x["ItemModelList"]))
                        .Select(x => J.Num(x["itemDetailId"])).DefaultIfEmpty(0).Max() + 1;
                    items.Add(item = new JsonObject(J.Options) { ["itemDetailId"] = next, ["SkuModelList"] = new JsonArray() });
                }
                J.MergeValues(item, i, "itemDetailId", "deleteItemFlag");
                var skus = item["SkuModelList"] as JsonArray ?? (JsonArray)(item["SkuModelList"] = new JsonArray());
                foreach (var k in J.Objects(i["SkuModelList"]))
                {
                    // A SKU matches by variantId; a SKU not found is appended as a new one.
                    var sku = J.Objects(skus).FirstOrDefault(x => J.Text(x["variantId"]) == J.Text(k["variantId"]));
                    if (sku == null) skus.Add(sku = new JsonObject(J.Options));
                    J.MergeValues(sku, k);
                }
            }
            if (items.Count == 0) return $"明細をすべて削除することはできません: basketId {J.Text(p["basketId"])}";
        }
        if (packages.Count == 0) return "送付先をすべて削除することはできません";

        foreach (var k in J.Objects(b["CouponModelList"]))
        {
            // Coupons can only be changed, never added: an unknown couponCode is an error.
            var coupon = J.Objects(o["CouponModelList"]).FirstOrDefault(x => J.Text(x["couponCode"]) == J.Text(k["couponCode"]));
            if (coupon == null) return $"couponCode が存在しません: {J.Text(k["couponCode"])}";
            J.MergeValues(coupon, k, "couponCode");
        }
        Sum(o);
        return null;
    }

    /// <summary>Sums the order's money fields from its items, packages, wrappings, coupons and points (prices include tax).</summary>
    static void Sum(JsonObject o)
    {
        // Example: items 1000 x 2 and 500 x 1 give goodsPrice 2500, and postage 600 makes the
        // package total 3100. A paymentCharge of 330 then makes totalPrice 3430, and a 200 shop
        // coupon plus 100 used points leave requestPrice 3130.
        long goods = 0, postage = 0, delivery = 0;
        foreach (var p in J.Objects(o["PackageModelList"]))
        {
            long g = J.Objects(p["ItemModelList"]).Sum(i => J.Num(i["price"]) * J.Num(i["units"]));
            p["goodsPrice"] = g;
            p["totalPrice"] = g + J.Num(p["postagePrice"]) + J.Num(p["deliveryPrice"]);
            goods += g; postage += J.Num(p["postagePrice"]); delivery += J.Num(p["deliveryPrice"]);
        }
        long wrapping = J.Num(o["WrappingModel1"]?["price"]) + J.Num(o["WrappingModel2"]?["price"]);
        long coupons = 0, shopCoupons = 0;
        foreach (var k in J.Objects(o["CouponModelList"]))
        {
            long total = J.Num(k["couponPrice"]) * J.Num(k["couponUnit"]);
            k["couponTotalPrice"] = total;
            coupons += total;
            // Only capital code 1 counts as a shop coupon; all others go to couponOtherPrice.
            if (J.Text(k["couponCapitalCode"]) == "1") shopCoupons += total;
        }
        long all = goods + postage + delivery + J.Num(o["paymentCharge"]) + wrapping;
        o["goodsPrice"] = goods; o["postagePrice"] = postage; o["deliveryPrice"] = delivery; o["totalPrice"] = all;
        o["couponAllTotalPrice"] = coupons; o["couponShopPrice"] = shopCoupons; o["couponOtherPrice"] = coupons - shopCoupons;
        o["requestPrice"] = all - coupons - J.Num(o["PointModel"]?["usedPoint"]);
    }

    /// <summary>
    /// updateOrderShipping: per basket, each shipping entry with a shippingDetailId is changed (or
    /// removed with shippingDeleteFlag 1), each without one is added under a new shippingDetailId.
    /// Any error leaves the order unchanged. An order awaiting shipment (300/400) that now has a
    /// shipping date becomes shipped (500).
    /// </summary>
    static JsonObject UpdateShipping(Call c)
    {
        // Only the first order number is used, and its progress is checked on the stored order
        // before anything is copied.
        var number = Numbers(c.Body["orderNumber"]).FirstOrDefault();
        var order = c.Find(number);
        JsonObject Reply(params JsonObject[] m) => new() { ["MessageModelList"] = new JsonArray(m) };
        if (order == null) return Reply(c.Msg("ERROR", 1, $"注文番号が存在しません: {number}", number));
        if (!Shippable.Contains(Progress(order)))
            return Reply(c.Msg("ERROR", 2, $"ステータス {Progress(order)} の注文には実行できません: {number}", number));

        var copy = (JsonObject)order.DeepClone();
        var done = new List<JsonObject>();
        var errors = new List<JsonObject>();
        // New shipping ids continue from the highest one in the stored orders, or from 100000 when
        // there is none; next is raised for each entry added in this request, so these stay
        // distinct.
        long next = c.St.Objects("orders").SelectMany(o => J.Objects(o["PackageModelList"])).SelectMany(p => J.Objects(p["ShippingModelList"]))
            .Select(s => J.Num(s["shippingDetailId"])).DefaultIfEmpty(100000).Max();
        // dataNumber counts every shipping entry of the request from 1 across all baskets, in
        // request order, so each message points back to its entry.
        int data = 0;
        JsonObject Msg(string type, int code, string text, string dataNumber, JsonNode id)
        {
            var m = c.Msg(type, code, text);
            m["dataNumber"] = dataNumber;
            m["shippingDetailId"] = id?.DeepClone();
            return m;
        }
        foreach (var basket in J.Objects(c.Body["BasketidModelList"]))
        {
            var pkg = J.Objects(copy["PackageModelList"]).FirstOrDefault(p => J.Text(p["basketId"]) == J.Text(basket["basketId"]));
            foreach (var s in J.Objects(basket["ShippingModelList"]))
            {
                var dn = (++data).ToString();
                // An unknown basketId gives one error for each of its shipping entries; a basket
                // with no entries gives no message at all.
                if (pkg == null) { errors.Add(Msg("ERROR", 1, $"basketId が存在しません: {J.Text(basket["basketId"])}", dn, null)); continue; }
                var list = pkg["ShippingModelList"] as JsonArray ?? (JsonArray)(pkg["ShippingModelList"] = new JsonArray());
                bool delete = J.Text(s["shippingDeleteFlag"]) == "1";
                // An entry without a shippingDetailId is added as new; one with an id must exist
                // in the same basket, and a delete needs an existing id.
                var entry = J.Blank(s["shippingDetailId"]) ? null
                    : J.Objects(list).FirstOrDefault(x => J.Text(x["shippingDetailId"]) == J.Text(s["shippingDetailId"]));
                if (entry == null && (delete || !J.Blank(s["shippingDetailId"])))
                {
                    errors.Add(Msg("ERROR", 1, $"shippingDetailId が存在しません: {J.Text(s["shippingDetailId"])}", dn, s["shippingDetailId"]));
                    continue;
                }
                if (delete)
                {
                    list.Remove(entry);
                    done.Add(Msg("INFO", 101, "発送情報を削除しました", dn, entry["shippingDetailId"]));
                    continue;
                }
                if (entry == null) list.Add(entry = new JsonObject(J.Options) { ["shippingDetailId"] = ++next });
                var company = J.Text(s["deliveryCompany"]);
                // Every field is set from the request, so a field left out becomes null; the
                // company name comes from the data file's deliveryCompanies by code, and is null
                // when the code is unknown.
                entry["shippingNumber"] = s["shippingNumber"]?.DeepClone();
                entry["deliveryCompany"] = company;
                entry["deliveryCompanyName"] = company == null ? null : c.St.Data["deliveryCompanies"]?[company]?.DeepClone();
                entry["shippingDate"] = s["shippingDate"]?.DeepClone();
                done.Add(Msg("INFO", 101, "発送情報を登録しました", dn, entry["shippingDetailId"]));
            }
        }
        // Any error returns only the errors and discards the copy, so no entry of the request is
        // applied.
        if (errors.Count > 0) return Reply([.. errors]);
        if (done.Count == 0) return Reply(c.Msg("ERROR", 3, "BasketidModelList が指定されていません", number));
        // A shipping date on any entry of any package counts, and the order never moves back from
        // 500 when dates are removed.
        bool shipped = J.Objects(copy["PackageModelList"]).SelectMany(p => J.Objects(p["ShippingModelList"])).Any(s => !J.Blank(s["shippingDate"]));
        if (shipped && Progress(copy) is 300 or 400)
        {
            copy["orderProgress"] = 500;
            copy["shippingCmplRptDatetime"] = J.Now();
        }
        c.Replace(order, copy);
        return Reply([.. done]);
    }
}
