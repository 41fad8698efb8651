using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace RakutenPay.Tests
{
    /// <summary>
    /// Starts the stand-in servers (stubs/StandIn) on the ports the tests' App.config names,
    /// with the shipped data or the test's own, and stops them on Dispose.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public static readonly string RepoRoot = FindRepoRoot();
        public static string ShippedDataPath => Path.Combine(RepoRoot, "stubs", "StandIn", "data.json");

        private readonly Process process;
        public string OutDir { get; }

        /// <param name="data">the data to serve; null for the shipped data file</param>
        /// <param name="httpPort">the HTTP port (another than the programs' 18080 when a RecordingProxy sits in front)</param>
        public StandInServer(JObject data = null, int httpPort = 18080)
        {
            OutDir = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(OutDir);
            var dataPath = ShippedDataPath;
            if (data != null)
            {
                dataPath = Path.Combine(OutDir, "data.json");
                File.WriteAllText(dataPath, data.ToString());
            }
            var dll = Path.Combine(RepoRoot, "stubs", "StandIn", "bin", "Debug", "net10.0", "StandIn.dll");
            var info = new ProcessStartInfo("dotnet", $"\"{dll}\" --data \"{dataPath}\" --out \"{OutDir}\" --http-port {httpPort}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            process = Process.Start(info);
            var ready = new ManualResetEventSlim();
            process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("StandIn ready")) ready.Set(); };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            if (!ready.Wait(TimeSpan.FromSeconds(60)))
            {
                Dispose();
                throw new InvalidOperationException("the stand-in did not start");
            }
        }

        /// <summary>
        /// The shipped data, to be changed by a test and handed back to the constructor.
        /// </summary>
        public static JObject ShippedData() => JObject.Parse(File.ReadAllText(ShippedDataPath));

        /// <summary>The log records the programs sent to the back-office server, in order.</summary>
        public List<JObject> Logs()
        {
            var path = Path.Combine(OutDir, "logs.jsonl");
            return File.Exists(path) ? File.ReadAllLines(path).Select(JObject.Parse).ToList() : new List<JObject>();
        }

        public void Dispose()
        {
            try { if (!process.HasExited) { process.Kill(); process.WaitForExit(10000); } } catch (InvalidOperationException) { }
        }

        private static string FindRepoRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "RakutenPay.slnx"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }
    }
}
