/*
 * Locates another running copy of this executable and signals its window. RunningInstance finds a
 * process with the same name and file path but a different id. HandleRunningInstance walks that
 * process's threads to find a window by exact title, and FindMascot sends it message 0x1221 with
 * zero arguments.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;

namespace Mascot_TX
{
    /// <summary>
    /// 共用OBJECT的MUTEX
    /// </summary>
    public class MutexHelper
    {
        public static void FindMascot()
        {
            try
            {
                var process = RunningInstance();
                if (process != null)
                {
                    var windowHandle = HandleRunningInstance(process);
                    // SendMessage waits until the other window has handled the message.
                    WinApiHelper.SendMessage(windowHandle, 0x1221, IntPtr.Zero, IntPtr.Zero);
                }
            }
            catch(Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        public static Process RunningInstance()
        {
            Process result = null;
            try
            {
                Process currentProcess = Process.GetCurrentProcess();
                // A match needs the same executable path as well as the same name; forward slashes
                // in this assembly's location become backslashes before the comparison, and the
                // first match ends the search. If reading any candidate's main module throws, the
                // search stops and null is returned.
                foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))
                {
                    //  检测是否有相同名称的Process值。然后再判断ID是否是当前的ID。
                    //  若是则不做处理。
                    //  若不是则回传该Process。
                    if (process.Id != currentProcess.Id && Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == process.MainModule.FileName)
                    {
                        result = process;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return result;
        }

        [STAThread]
        public static IntPtr HandleRunningInstance(Process instance)
        {
            IntPtr windowHandler = IntPtr.Zero;
            try
            {
                foreach (ProcessThread thread in instance.Threads)
                {
                    if (windowHandler != IntPtr.Zero)
                    {
                        break;
                    }
                    // Enumerates each thread's windows. The callback always returns true, so
                    // enumeration runs to the end, but it skips the title check once a handle is
                    // found. The outer loop then stops before the next thread.
                    WinApiHelper.EnumThreadWindows(thread.Id, (hWnd, lParam) =>
                    {
                        if (windowHandler != IntPtr.Zero)
                        {
                            return true;
                        }
                        // Titles are read into a 256-character buffer. A match must equal
                        // "BRIVERIAMascot" exactly.
                        var builder = new StringBuilder(256);
                        WinApiHelper.GetWindowText((int)hWnd, builder, 256);
                        if (builder.ToString() == "BRIVERIAMascot")
                        {
                            windowHandler = hWnd;
                            return true;
                        }
                        return true;
                    }, IntPtr.Zero);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            // IntPtr.Zero when no window of the process has the title.
            return windowHandler;
        }
    }
}
