using System;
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
        public static string Exe => Path.Combine(StandInServer.RepoRoot, "001_GetOrderCsv", "src", "bin", "Debug", "net48", "GetOrderCsv.exe");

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
            return Xdotool("search --name .").Split('\n').Select(w => w.Trim()).Where(w => w.Length > 0)
                .FirstOrDefault(w => Xdotool("getwindowname " + w).Trim() == title);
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
