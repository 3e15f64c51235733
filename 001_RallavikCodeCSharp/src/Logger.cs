namespace Rallavik.Logging
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Writes each message to a short and a complete log file and to the console. Debug messages
    /// go to the complete log only. Until InitializeLogger is called, messages reach the console
    /// alone.
    /// </summary>
    public static class Logger
    {
        private static readonly object sync = new object();
        private static readonly Stack<DateTime> startTimes = new Stack<DateTime>();
        private static StreamWriter shortLog;
        private static StreamWriter completeLog;

        /// <summary>
        /// Opens &lt;programName&gt;_yyyyMMdd_HHmmss_Short.log and _Complete.log in the
        /// executable's folder.
        /// </summary>
        public static void InitializeLogger(string programName)
        {
            string baseName = Path.Combine(AppContext.BaseDirectory,
                programName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            InitializeLogger(baseName + "_Short.log", baseName + "_Complete.log");
        }

        /// <summary>
        /// Creates or overwrites both files; the files of an earlier call are closed.
        /// </summary>
        public static void InitializeLogger(string shortLogFileName, string completeLogFileName)
        {
            lock (sync)
            {
                if (shortLog != null)
                {
                    shortLog.Dispose();
                    completeLog.Dispose();
                }
                shortLog = OpenLog(shortLogFileName);
                completeLog = OpenLog(completeLogFileName);
            }
        }

        public static void LogDebug(string format, params object[] args)
        {
            Write("DEBUG", false, format, args);
        }

        public static void LogInfo(string format, params object[] args)
        {
            Write("INFO", true, format, args);
        }

        public static void LogError(string format, params object[] args)
        {
            Write("ERROR", true, format, args);
        }

        public static void LogCritical(string format, params object[] args)
        {
            Write("CRITICAL", true, format, args);
        }

        /// <summary>
        /// Notes the start time that the matching LogStop reports.
        /// </summary>
        public static void LogStart(string format, params object[] args)
        {
            lock (sync)
            {
                startTimes.Push(DateTime.Now);
            }
            Write("START", true, format, args);
        }

        /// <summary>
        /// Adds the time elapsed since the latest LogStart that has no LogStop yet.
        /// </summary>
        public static void LogStop(string format, params object[] args)
        {
            TimeSpan elapsed = TimeSpan.Zero;
            lock (sync)
            {
                if (startTimes.Count > 0)
                {
                    elapsed = DateTime.Now - startTimes.Pop();
                }
            }
            Write("STOP", true, "{0} (elapsed: {1})", Format(format, args), elapsed);
        }

        private static StreamWriter OpenLog(string fileName)
        {
            var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            return new StreamWriter(stream) { AutoFlush = true };
        }

        /// <summary>
        /// A message given without arguments is taken as it is, so braces in it need no escaping.
        /// </summary>
        private static string Format(string format, object[] args)
        {
            return args.Length == 0 ? format : string.Format(format, args);
        }

        private static void Write(string level, bool toShortLog, string format, params object[] args)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, Format(format, args));
            lock (sync)
            {
                if (completeLog != null)
                {
                    completeLog.WriteLine(line);
                }
                if (toShortLog)
                {
                    if (shortLog != null)
                    {
                        shortLog.WriteLine(line);
                    }
                    Console.WriteLine(line);
                }
            }
        }
    }
}
