using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace RakutenPay.Tests
{
    /// <summary>
    /// Starts the built GetOrderCsv.exe under Mono with its five arguments, as its user does, and
    /// closes its result message box with Return the way a user would (xdotool, on the tests' X display).
    /// </summary>
    public static class GetOrderCsvProgram
    {
        public static string Exe => Path.Combine(StandInServer.RepoRoot, "src", "GetOrderCsv", "bin", "Debug", "net48", "GetOrderCsv.exe");

        /// <summary>The titles of the windows seen while the last run went on (Mono's X11 windows are named after their controls' text).</summary>
        public static HashSet<string> Windows { get; } = new HashSet<string>();

        /// <returns>the exit code, and whether a message box titled 完了 was shown</returns>
        public static (int exitCode, bool messageBox) Run(params string[] args)
        {
            var info = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(Exe),
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            var messageBox = false;
            Windows.Clear();
            using (var process = Process.Start(info))
            {
                var watch = Stopwatch.StartNew();
                while (!process.WaitForExit(300))
                {
                    var box = FindWindow("完了");
                    if (box != null)
                    {
                        messageBox = true;
                        Xdotool("key --window " + box + " Return");
                    }
                    if (watch.Elapsed > TimeSpan.FromMinutes(2))
                    {
                        process.Kill();
                        throw new TimeoutException("GetOrderCsv did not finish");
                    }
                }
                return (process.ExitCode, messageBox);
            }
        }

        private static string FindWindow(string title)
        {
            string found = null;
            foreach (var w in Xdotool("search --name .").Split('\n').Select(x => x.Trim()).Where(x => x.Length > 0))
            {
                var name = Xdotool("getwindowname " + w).Trim();
                Windows.Add(name);
                if (name == title) found = w;
            }
            return found;
        }

        private static string Xdotool(string arguments)
        {
            var info = new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
