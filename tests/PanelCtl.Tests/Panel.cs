using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PanelCtl.Tests
{
    /// <summary>
    /// The board the profile MxOsdProfile[X10H170E00].json belongs to, and the programs of this
    /// repository as the tests start them.
    /// </summary>
    public static class Panel
    {
        public const string BoardOptions = "Manufacturer;X10H170E00-RT-----MS-V2.0";

        /// <summary>
        /// A project's output directory, built in the same configuration as the tests.
        /// </summary>
        public static string OutputOf(string project)
        {
            DirectoryInfo framework = new DirectoryInfo(AppContext.BaseDirectory);
            DirectoryInfo root = framework.Parent.Parent.Parent.Parent.Parent;
            return Path.Combine(root.FullName, project, "bin", framework.Parent.Name, framework.Name);
        }

        public static ProcessStartInfo StartInfo(string program, string directory, params string[] arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments)
            {
                WorkingDirectory = directory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            info.Environment["MX_BASEBOARD_CONFIG_OPTIONS"] = BoardOptions;
            return info;
        }

        /// <summary>
        /// Runs a program to its end and gives what it printed; one still running after 20 s is
        /// killed, so a missing reply fails a test instead of hanging it.
        /// </summary>
        public static string Run(string program, string directory, params string[] arguments)
        {
            using Process process = Process.Start(StartInfo(program, directory, arguments));
            Task<string> output = process.StandardOutput.ReadToEndAsync();
            if (!process.WaitForExit(20000))
                process.Kill();
            return output.Result;
        }
    }

    /// <summary>
    /// A program started for the tests, its output lines collected; disposing it sends SIGTERM.
    /// </summary>
    public sealed class Started : IDisposable
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int kill(int pid, int signal);

        private readonly List<string> _lines = new List<string>();
        public Process Process { get; }

        public Started(string program, string directory, string readyLine, params string[] arguments)
        {
            Process = Process.Start(Panel.StartInfo(program, directory, arguments));
            Process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                    lock (_lines) _lines.Add(e.Data);
            };
            Process.BeginOutputReadLine();
            Assert.True(readyLine == null || WaitFor(readyLine), program + " did not start");
        }

        public bool WaitFor(string text)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 15000)
            {
                lock (_lines)
                {
                    if (_lines.Any(line => line.Contains(text)))
                        return true;
                }
                Thread.Sleep(50);
            }
            return false;
        }

        public void Stop()
        {
            kill(Process.Id, 15);
            if (!Process.WaitForExit(10000))
                Process.Kill(true);
            Process.WaitForExit();
        }

        public void Dispose()
        {
            if (!Process.HasExited)
                Stop();
            Process.Dispose();
        }
    }

    /// <summary>
    /// PanelMcu serving COM3 in a program's output directory.
    /// </summary>
    public class PanelMcuFixture : IDisposable
    {
        public Started Mcu { get; }
        public string Directory { get; }

        protected PanelMcuFixture(string project)
        {
            Directory = Panel.OutputOf(project);
            Mcu = new Started(Path.Combine(Panel.OutputOf("stubs/PanelMcu"), "PanelMcu"), Directory, "PanelMcu:", "COM3");
        }

        public virtual void Dispose() => Mcu.Dispose();
    }
}
