// Stand-in for the three servers this machine lacks: the order API (OrderApi.cs), the back-office
// server (BackOffice.cs) and the mail server (Mail.cs). It loads shops, users and orders from a JSON
// data file, keeps every change in memory and writes logs, versions and mails to an output folder.
//
//   dotnet stubs/StandIn/bin/Debug/net10.0/StandIn.dll [--data FILE] [--http-port 18080]
//          [--smtp-port 10587] [--out DIR] [--cert FILE]
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

var opt = new Dictionary<string, string>
{
    ["data"] = Path.Combine(AppContext.BaseDirectory, "data.json"),
    ["http-port"] = "18080",
    ["smtp-port"] = "10587",
    ["out"] = Path.Combine(Directory.GetCurrentDirectory(), "standin-out"),
    ["cert"] = Path.Combine(State.ProjectDir, "cert", "cert.pem"),
};
for (int i = 0; i < args.Length; i++)
{
    var name = args[i].StartsWith("--") ? args[i][2..] : null;
    if (name == null || !opt.ContainsKey(name) || i + 1 >= args.Length)
    {
        Console.Error.WriteLine("usage: StandIn [--data FILE] [--http-port N] [--smtp-port N] [--out DIR] [--cert FILE]");
        return 2;
    }
    opt[name] = args[++i];
}

var state = new State(Path.GetFullPath(opt["data"]), Path.GetFullPath(opt["out"]));
int httpPort = int.Parse(opt["http-port"]), smtpPort = int.Parse(opt["smtp-port"]);

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, httpPort));
var app = builder.Build();
OrderApi.Map(app, state);
BackOffice.Map(app, state);
await app.StartAsync();

using var stop = new CancellationTokenSource();
var smtp = Mail.Start(state, smtpPort, opt["cert"], stop.Token);
for (int tries = 0; ; tries++)
{
    try { using var probe = new TcpClient(); await probe.ConnectAsync(IPAddress.Loopback, smtpPort); break; }
    catch (SocketException) when (tries < 100) { await Task.Delay(100); }
}
Console.WriteLine($"StandIn ready: http://127.0.0.1:{httpPort} smtp://127.0.0.1:{smtpPort} data={state.DataPath} out={state.OutDir}");

await app.WaitForShutdownAsync();
stop.Cancel();
smtp.Shutdown();
return 0;

/// <summary>Everything the stand-in holds: the data file's content (changed in memory) and the output folder.</summary>
public class State
{
    public static readonly string ProjectDir = typeof(State).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
        .FirstOrDefault(a => a.Key == "ProjectDir")?.Value ?? AppContext.BaseDirectory;

    /// <summary>One lock for all requests: the data is small and every handler is quick.</summary>
    public readonly object Gate = new();
    public readonly string DataPath, OutDir;
    public readonly JsonObject Data;

    public State(string dataPath, string outDir)
    {
        DataPath = dataPath;
        OutDir = outDir;
        Directory.CreateDirectory(Path.Combine(outDir, "mail"));
        Data = J.Parse(File.ReadAllText(dataPath)) ?? throw new InvalidDataException("data file is not a JSON object: " + dataPath);
    }

    public JsonArray List(string key) => Data[key] as JsonArray ?? (JsonArray)(Data[key] = new JsonArray());
    public IEnumerable<JsonObject> Objects(string key) => List(key).OfType<JsonObject>();

    public void AppendLine(string file, string line)
    {
        lock (Gate) File.AppendAllText(Path.Combine(OutDir, file), line + "\n");
    }
}

/// <summary>JSON helpers: case-insensitive parsing (as Newtonsoft reads), values read as text or number, replies.</summary>
public static class J
{
    public static readonly JsonNodeOptions Options = new() { PropertyNameCaseInsensitive = true };
    static readonly JsonSerializerOptions Write = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>The body as an object; anything else (empty, a JSON string, broken text) gives null.</summary>
    public static JsonObject Parse(string text)
    {
        try { return JsonNode.Parse(text, Options) as JsonObject; }
        catch (JsonException) { return null; }
    }

    public static string Text(JsonNode n) => n switch
    {
        null => null,
        JsonValue v when v.GetValueKind() == JsonValueKind.String => v.GetValue<string>(),
        _ => n.ToJsonString(),
    };

    public static long Num(JsonNode n) => decimal.TryParse(Text(n), System.Globalization.NumberStyles.Number,
        System.Globalization.CultureInfo.InvariantCulture, out var d) ? (long)d : 0;

    public static bool Blank(JsonNode n) => string.IsNullOrEmpty(Text(n));

    public static IEnumerable<JsonObject> Objects(JsonNode n) => (n as JsonArray)?.OfType<JsonObject>() ?? [];

    public static string Compact(JsonNode n) => n.ToJsonString(Write);

    /// <summary>Copies every plain value (not object, not list) of src onto target.</summary>
    public static void MergeValues(JsonObject target, JsonObject src, params string[] skip)
    {
        foreach (var (key, value) in src)
            if (value is not JsonObject && value is not JsonArray && !skip.Contains(key, StringComparer.OrdinalIgnoreCase))
                target[key] = value?.DeepClone();
    }

    public static IResult Reply(JsonNode n) => Results.Content(Compact(n), "application/json; charset=utf-8");

    /// <summary>Now in Japan time, in the order API's format (yyyy-MM-ddTHH:mm:ss+0900).</summary>
    public static string Now() => DateTimeOffset.UtcNow.ToOffset(TimeSpan.FromHours(9)).ToString("yyyy-MM-dd'T'HH:mm:ss") + "+0900";

    /// <summary>Reads "yyyy-MM-ddTHH:mm:ss+0900" (or with "+09:00"); false for anything else.</summary>
    public static bool TryTime(string s, out DateTimeOffset t)
    {
        t = default;
        if (s == null || s.Length < 5) return false;
        if (s[^5] is '+' or '-' && s[^4..].All(char.IsDigit)) s = s[..^2] + ":" + s[^2..];
        return DateTimeOffset.TryParseExact(s, "yyyy-MM-dd'T'HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out t);
    }
}
