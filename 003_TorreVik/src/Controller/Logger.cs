/*
 * Appends timestamped lines to a text file, using LogPath when it is set and otherwise a per-day
 * file under the program folder. Writes from all instances are serialized by one static lock, and
 * the file is opened and closed on every call.
 */
using System;
using System.IO;

namespace TorreVik.Controller
{
    public class Logger
    {
        private string logPath;
        private int logSize;

        public string FilePath { get; set; }

        public string FileName { get; set; }

        public string LogPath { get; set; }
        public Logger()
        {
        }

        public Logger(string logPath)
        {
            LogPath = logPath;
        }

        public void LogEvent(string format, params object[] arg)
        {
            // The text is built with string.Format first, so the placeholders in the format must
            // match the arguments.
            LogEvent(string.Format(format, arg));
        }

        private static object LockFile = new object();

        public void LogEvent(string message)
        {
            // With no path set, falls back to a dated file under a year and month folder next to
            // the program, dated on each write.
            string path = LogPath;
            if (string.IsNullOrEmpty(path))
            {
                path = string.Format("{0}\\{1:yyyy}\\{1:MM}\\{1:yyyy-MM-dd}.txt", AppDomain.CurrentDomain.BaseDirectory, DateTime.Now);
            }

            FileInfo fileInfo = new FileInfo(path);
            // Missing folders are created before the write, so the first entry in a new month or
            // year folder does not fail.
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            lock (LockFile)
            {
                // FileShare.ReadWrite lets other readers or writers keep the log open while it is
                // appended.
                using (var fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    using (var sw = new StreamWriter(fs))
                    {
                        // The stamp is UTC in round-trip form, and because the text already ends
                        // with a newline, WriteLine leaves a blank line after each entry.
                        string logInfo = string.Format("{0} {1}", DateTime.UtcNow.ToString("o"), message) + Environment.NewLine;
                        sw.WriteLine(logInfo);
                    }
                    fs.Close();
                }
            }
        }

        public void SetLogPath(string logPath)
        {
            Console.Write("Logger : SetLogPath");
            this.logPath = logPath;
        }

        public void SetLogSize(int logSize)
        {
            Console.Write("Logger : SetLogSize");
            this.logSize = logSize;
        }
    }
}
