// Stand-in for the back-office server (RakutenPayLib ServerConfig: POST /api/users, /api/stores,
// /api/storedatetimes, /api/logs, /api/version, /api/stores/getstatus/requestprice and
// /api/stores/getstatus/skipgetpayment). Users and their stores come from the data file's "users"
// (licence keys encrypted as Library.Encrypt does); store updates and last-fetch times are kept in
// memory; logs and versions are appended, one JSON line each, to logs.jsonl and versions.jsonl.
using System.Globalization;
using System.Text.Json.Nodes;

public static class BackOffice
{
    public static void Map(WebApplication app, State st)
    {
        void Post(string path, Func<JsonObject, JsonNode> handle) => app.MapPost(path, async (HttpRequest req) =>
        {
            var text = await new StreamReader(req.Body).ReadToEndAsync();
            var body = J.Parse(text) ?? new JsonObject(J.Options);
            lock (st.Gate) return J.Reply(handle(body));
        });
        JsonObject User(JsonObject b) => st.Objects("users").FirstOrDefault(u => J.Text(u["UserId"]) == J.Text(b["UserId"]));
        JsonObject Store(JsonObject b) => J.Objects(User(b)?["Stores"]).FirstOrDefault(s => J.Text(s["StoreId"]) == J.Text(b["StoreId"]));
        JsonObject Ng(string message) => new() { ["Status"] = "NG", ["Message"] = message };

        Post("/api/users", b =>
        {
            if (J.Text(b["Type"]) != "GET") return Ng("Type は GET のみです");
            if (User(b) is not JsonObject user) return Ng($"ユーザーが存在しません: {J.Text(b["UserId"])}");
            var stores = J.Objects(user["Stores"]).Select(s => (JsonNode)new JsonObject
            {
                ["StoreId"] = J.Text(s["StoreId"]),
                ["LicenseKey"] = J.Text(s["LicenseKey"]),
                ["ServiceSecret"] = J.Text(s["ServiceSecret"]),
                ["StoreName"] = J.Text(s["StoreName"]),
                ["AllPaymentMethod"] = Flag(s, "AllPaymentMethod"),
                ["Auto"] = Flag(s, "Auto"),
                ["PaidUpdate"] = Flag(s, "PaidUpdate"),
                ["GetStatusRequestPrice"] = Flag(s, "RequestPrice"),
                ["TimeChecker"] = Flag(s, "TimeChecker"),
            });
            return new JsonObject
            {
                ["Status"] = "OK",
                ["UserId"] = J.Text(user["UserId"]),
                ["Stores"] = new JsonArray(stores.ToArray()),
                ["bulk"] = Flag(user, "bulk"),
            };
        });

        // Config saves each store: name, licence key (already encrypted by the client) and TimeChecker, as sent.
        Post("/api/stores", b =>
        {
            if (J.Text(b["Type"]) != "UPDATE") return Ng("Type は UPDATE のみです");
            if (Store(b) is not JsonObject store) return Ng($"店舗が存在しません: {J.Text(b["UserId"])} / {J.Text(b["StoreId"])}");
            foreach (var key in new[] { "StoreName", "LicenseKey", "TimeChecker" })
                if (b[key] is JsonNode v) store[key] = v.DeepClone();
            return new JsonObject { ["Status"] = "OK" };
        });

        // Last-fetch times per user id and store id (any id, "auto" and "all" included), kept as the client sent them.
        Post("/api/storedatetimes", b =>
        {
            if (User(b) == null) return Ng($"ユーザーが存在しません: {J.Text(b["UserId"])}");
            var times = st.List("storeDatetimes");
            var entry = J.Objects(times).FirstOrDefault(t => J.Text(t["UserId"]) == J.Text(b["UserId"]) && J.Text(t["StoreId"]) == J.Text(b["StoreId"]));
            var type = J.Text(b["Type"]);
            if (type == "GET")
            {
                if (Time(entry?["StartDatetime"]) == null && Time(entry?["LastDatetime"]) == null) return Ng("取得日時が登録されていません");
                return Times(entry, "GET");
            }
            if (type != "UPDATE" && type != "RESET") return Ng("Type は GET / UPDATE / RESET です");
            var keys = type == "UPDATE" ? new[] { "StartDatetime", "LastDatetime" } : ["StartDatetime"];
            if (keys.Any(k => Time(b[k]) == null)) return Ng("日時の形式が不正です");
            if (entry == null) times.Add(entry = new JsonObject { ["UserId"] = J.Text(b["UserId"]), ["StoreId"] = J.Text(b["StoreId"]) });
            foreach (var k in keys) entry[k] = J.Text(b[k]);
            return Times(entry, type);
        });

        Post("/api/logs", b => { st.AppendLine("logs.jsonl", J.Compact(b)); return "OK"; });
        Post("/api/version", b => { st.AppendLine("versions.jsonl", J.Compact(b)); return "OK"; });
        Post("/api/stores/getstatus/requestprice", b => Store(b) is JsonObject s && Flag(s, "RequestPrice"));
        Post("/api/stores/getstatus/skipgetpayment", b => Store(b) is JsonObject s && Flag(s, "SkipGetPayment"));
    }

    static bool Flag(JsonObject o, string key) => J.Text(o[key]) is "true" or "1";

    /// <summary>The stored times; keys without a valid time are left out (the client reads them as DateTime).</summary>
    static JsonObject Times(JsonObject entry, string type)
    {
        var reply = new JsonObject { ["Status"] = "OK" };
        foreach (var k in new[] { "StartDatetime", "LastDatetime" })
            if (Time(entry[k]) is DateTime t)
            {
                reply[k] = J.Text(entry[k]);
                if (type == "GET") reply["Iso" + k] = t.ToString("yyyy-MM-dd'T'HH:mm:ss") + "+0900";
            }
        return reply;
    }

    /// <summary>A time as the client's IsoDateTimeConverter writes it, read as Japan time; null when absent or unreadable.</summary>
    static DateTime? Time(JsonNode n)
    {
        var s = J.Text(n);
        if (string.IsNullOrEmpty(s)) return null;
        if (DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var withOffset)
            && System.Text.RegularExpressions.Regex.IsMatch(s, @"(Z|[+-]\d\d:?\d\d)$"))
            return withOffset.ToOffset(TimeSpan.FromHours(9)).DateTime;
        return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var plain) ? plain : null;
    }
}
