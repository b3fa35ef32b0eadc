/*
 * Writes timestamped lines to a per-application installer log file, and to Trace when debug is
 * enabled. Open sets the name and prefix that form the log path and prunes or creates the log
 * folder. WriteLine takes a one-slot semaphore before handing each file write to a background
 * task, which releases it when done. Close takes the same semaphore, so it waits for the pending
 * write before disabling logging.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using File = System.IO.File;
using System.Threading;
using System.Threading.Tasks;

namespace SetupLibrary
{
    class Logger
    {
        internal enum Loglevel
        {
            ERROR,
            INFO,
            DEBUG
        }

        private static bool EnableLog = false;
        private static string AppName;
        private static string LogPrefix;

        /// <summary>
        /// Held by Open and Close while they run, and by each WriteLine from before its task starts
        /// until WriteLogFile finishes. File writes therefore never overlap, and one caller's lines
        /// are appended in call order.
        /// </summary>
        private static SemaphoreSlim SemaphoreSlim = new SemaphoreSlim(1);

        public static void Open(bool enableLog, string appName, string logPrefix)
        {
            SemaphoreSlim.Wait();
            EnableLog = enableLog;
            AppName = appName;
            LogPrefix = logPrefix;

            if (Directory.Exists(LogFolder))
            {
                if (!DeleteDeprecatedLog(LogFolder, 90))
                    WriteTraceLog($"{Time()} Delete Deprecated Logs Fail");
            }
            else
            {
                if (!CreateLogFolder(LogFolder))
                    WriteTraceLog($"{Time()} Create Log Folder Fail");
            }
            SemaphoreSlim.Release();
        }

        public static void Close()
        {
            SemaphoreSlim.Wait();
            EnableLog = false;
            SemaphoreSlim.Release();
        }

        internal static void WriteLine(Loglevel level, string log)
        {
            if (!EnableLog)
                return;

            if (level == Loglevel.DEBUG && !Registry.DebugEnable)
                return;

            string val = $"{Time()}{Pid()}[{level}] {log}";
            WriteTraceLog(val);
            // The caller blocks here until the previous write has finished, so at most one line is
            // in flight.
            SemaphoreSlim.Wait();
            Task.Run(() => // Prevent blocking main process due to I/O operation
            {
                WriteLogFile(val);
            });
        }

        internal static void WriteLine(Loglevel level, string log, params object[] arg)
        {
            WriteLine(level, string.Format(log, arg));
        }

        private static string Time()
        {
            return $"[{DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz")}]";
        }

        private static string Pid()
        {
            return $"[{Process.GetCurrentProcess().Id}]";
        }

        /// <summary>
        /// Path.Combine throws on a null part, so this path is usable only after Open has set
        /// AppName.
        /// </summary>
        private static string LogFolder
            => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", AppName, "Log", "Installer");

        /// <summary>
        /// Names the file after the prefix and this assembly's version, as in
        /// Setup_&lt;version&gt;.log, so each helper version writes its own file.
        /// </summary>
        private static string LogPath
            => Path.Combine(LogFolder, $"{LogPrefix}_{Assembly.GetExecutingAssembly().GetName().Version}.log");

        private static void WriteTraceLog(string value, bool force = false)
        {
            if (!Registry.DebugEnable && !force)
                return;

            try
            {
                Trace.WriteLine(value);
            }
            catch { }
        }

        private static void WriteLogFile(string value)
        {
            try
            {
                File.AppendAllText(LogPath, $"{value}{Environment.NewLine}");
            }
            catch (Exception e)
            {
                WriteTraceLog($"{Time()} Write Log File Fail, Reason:\n{e.ToString()}");
            }
            finally
            {
                SemaphoreSlim.Release();
            }
        }

        internal static bool CreateLogFolder(string folder, bool deleteExist = false)
        {
            try
            {
                // The non-short-circuit & evaluates both sides, but the folder is deleted only
                // when it exists and deleteExist is true. CreateDirectory does nothing for an
                // existing folder.
                if (Directory.Exists(folder) & deleteExist)
                    Directory.Delete(folder, true);

                Directory.CreateDirectory(folder);
                return true;
            }
            catch (Exception e)
            {
                WriteTraceLog($"Create Folder Exception, Reason:\n{e.ToString()}");
            }

            return false;
        }

        private static bool DeleteDeprecatedLog(string folder, int days)
        {
            try
            {
                foreach (string s in Directory.GetFiles(folder))
                {
                    FileInfo file = new FileInfo(s);
                    // With days = 90, a file last written more than 90 days ago is deleted. The
                    // first failing delete ends the loop and returns false.
                    if (file.LastWriteTime < DateTime.Now.AddDays(-days))
                        file.Delete();
                }

                return true;
            }
            catch (Exception e)
            {
                WriteTraceLog($"Delete Files Exception, Reason:\n{e.ToString()}");
            }

            return false;
        }
    }
}
