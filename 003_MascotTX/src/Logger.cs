using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace Mascot_TX
{
    /// <summary>
    /// The log file of the assembly that compiles this file (the app, and FanSpeed.dll with its
    /// own copy). Its state lives in GlobalVariable and its message types in LogType. Every member
    /// is thread-safe, never throws, and does nothing before init or after close.
    /// </summary>
    internal static class Logger
    {
        private static readonly int pid = Process.GetCurrentProcess().Id;

        /// <summary>Levels for enable: each includes every type below it.</summary>
        internal static class LogMask
        {
            public const int LOG_ERROR = 0x01, LOG_INFO = 0x07, LOG_DEBUG = 0x1F, LOG_KTD = 0x1F, LOG_ALL = -1;
        }

        /// <summary>
        /// Opens dir\fileName.log for appending, creating dir if needed. Other processes may read
        /// the file but not write it. Returns 0 on success, -1 when the file can't be opened.
        /// </summary>
        public static int init(string fileName, string dir)
        {
            lock (GlobalVariable.gLogLock)
            {
                try
                {
                    Directory.CreateDirectory(dir);
                    string path = Path.Combine(dir, fileName + ".log");
                    FileStream stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read);
                    CloseFile();
                    GlobalVariable.gLogStream = stream;
                    GlobalVariable.gLogWriter = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
                    GlobalVariable.gModuleName = fileName;
                    GlobalVariable.gLogDir = dir;
                    GlobalVariable.gLogFilePath = path;
                    GlobalVariable.gInit = true;
                    return 0;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Logger.init : " + ex.Message);
                    return -1;
                }
            }
        }

        /// <summary>
        /// Opens a plug-in's log, moduleName_yyyyMMdd.log, in the subfolder of the app's log
        /// folder, then applies the log level set in the registry.
        /// </summary>
        public static int PlugInLog_init(string moduleName, string subFolder)
        {
            try
            {
                string installDir = RegistryHelper.Get(AppInfo.ProgramRegSubKey, RegistryHive.LocalMachine, "InstalledDir") as string;
                string logDir = !string.IsNullOrWhiteSpace(installDir) && AppInfo.BaseDir.Contains(installDir)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"BRIVERIA\" + AppInfo.AppName + @"\Log")
                    : AppInfo.BaseDir + @"\Log";
                int result = init(moduleName + "_" + DateTime.Now.ToString("yyyyMMdd"), Path.Combine(logDir, subFolder));
                if (result == 0)
                {
                    RegistryHelper.SetLogLevel();
                }
                return result;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Logger.PlugInLog_init : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Sets which types are written: every type up to the highest bit of level, or all of
        /// them when level is negative.
        /// </summary>
        public static void enable(int level)
        {
            lock (GlobalVariable.gLogLock)
            {
                if (!GlobalVariable.gInit)
                {
                    return;
                }
                long top = 1;
                while (top <= level)
                {
                    top <<= 1;
                }
                GlobalVariable.gFlag = level < 0 ? LogType.ALL_LOG : (int)(top - 1);
            }
        }

        public static void close()
        {
            lock (GlobalVariable.gLogLock)
            {
                CloseFile();
            }
        }

        /// <summary>Writes a line of the given type, formatted only when args are given.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteLog(int type, string format, params object[] args)
        {
            if (!GlobalVariable.gInit)
            {
                return;
            }
            string text = format;
            if (args != null && args.Length > 0)
            {
                try
                {
                    text = string.Format(format, args);
                }
                catch (FormatException)
                {
                    text = format + " " + string.Join(", ", args);
                }
            }
            Write(type, GetMethodName(new StackFrame(1).GetMethod()), text);
        }

        public static void log_error(string msg, int logLVL = 0, MethodBase MethodBase = null, int viewNum = 0)
        {
            Write(LogType.ERROR_LOG, GetMethodName(MethodBase), msg);
        }

        public static void log_info(string msg, string className, string methodName)
        {
            Write(LogType.INFO_LOG, className + "." + methodName, msg);
        }

        public static void log_trace(string msg, MethodBase method)
        {
            Write(LogType.TRACE_LOG, GetMethodName(method), msg);
        }

        /// <summary>
        /// The caller of the method that calls this: its name for "Method", its class for
        /// "Class", else both. Empty when the stack can't tell.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPreviousLevelName(string part)
        {
            try
            {
                MethodBase method = new StackFrame(2).GetMethod();
                switch (part)
                {
                    case "Method":
                        return method.Name;
                    case "Class":
                        return method.DeclaringType.Name;
                    default:
                        return GetMethodName(method);
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        private static string GetMethodName(MethodBase method)
        {
            try
            {
                return method == null ? string.Empty : method.DeclaringType?.FullName + "." + method.Name;
            }
            catch
            {
                return string.Empty;
            }
        }

        private static string GetTypeName(int type)
        {
            switch (type)
            {
                case LogType.ERROR_LOG: return "ERROR";
                case LogType.WARNING_LOG: return "WARNING";
                case LogType.INFO_LOG: return "INFO";
                case LogType.TRACE_LOG: return "TRACE";
                case LogType.DEBUG_LOG: return "DEBUG";
                case LogType.FATAL_LOG: return "FATAL";
                case LogType.VERBOSE_LOG: return "VERBOSE";
                default: return type.ToString();
            }
        }

        private static void Write(int type, string source, string text)
        {
            lock (GlobalVariable.gLogLock)
            {
                try
                {
                    if (!GlobalVariable.gInit || (type != LogType.FATAL_LOG && (type & GlobalVariable.gFlag) == 0))
                    {
                        return;
                    }
                    GlobalVariable.gLogWriter.WriteLine("[{0:yyyy-MM-ddTHH:mm:ss.fffzzz}][{1}][{2}][{3}] {4} : {5}",
                        DateTime.Now, pid, Thread.CurrentThread.ManagedThreadId, GetTypeName(type), source, text);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Logger.Write : " + ex.Message);
                }
            }
        }

        private static void CloseFile()
        {
            try
            {
                GlobalVariable.gInit = false;
                GlobalVariable.gLogWriter?.Dispose();
                GlobalVariable.gLogStream?.Dispose();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Logger.close : " + ex.Message);
            }
            finally
            {
                GlobalVariable.gLogWriter = null;
                GlobalVariable.gLogStream = null;
            }
        }
    }
}
