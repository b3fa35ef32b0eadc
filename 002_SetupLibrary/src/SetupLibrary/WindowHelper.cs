/*
 * Finds and closes the windows of a process. Handles come from enumerating each thread's top-level
 * windows, and titles are read into a fixed-size buffer. FindWindowRetry repeats that scan until a
 * window with an exact title appears; Processes uses it both to detect that a program has started
 * and to close windows before waiting for exit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace SetupLibrary
{
    internal class WindowHelper
    {
        private delegate bool EnumThreadDelegate(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumThreadWindows(int dwThreadId, EnumThreadDelegate lpfn, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessageTimeout(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam, UInt32 fuFlags, UInt32 uTimeout, IntPtr lpdwResult);

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern int GetWindowText(IntPtr hWnd, [Out] System.Text.StringBuilder lpString, int nMaxCount);


        internal static List<IntPtr> EnumerateProcessWindowHandles(Process process)
        {
            var handles = new List<IntPtr>();

            // The callback returns true so enumeration continues, and each thread's windows are
            // appended unfiltered.
            foreach (ProcessThread thread in process.Threads)
                EnumThreadWindows(thread.Id,
                    (hWnd, lParam) => { handles.Add(hWnd); return true; }, IntPtr.Zero);

            return handles;
        }

        internal static void CloseWindow(IntPtr hwnd, int timeout)
        {
            if (hwnd == IntPtr.Zero)
                return;

            const uint WM_CLOSE = 0x0010;   // WM_CLOSE
            const uint SMTO_ABORTIFHUNG = 0x0002;   // The function should return without waiting for the time-out period to elapse if the receiving thread appears to not respond or "hangs."

            // A negative timeout sends WM_CLOSE and blocks until the window handles it. Otherwise
            // the wait is capped at timeout ms and ends early if the window's thread is hung; the
            // result is never checked.
            if (timeout<0)
            {
                SendMessage(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                return;
            }

            SendMessageTimeout(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero, SMTO_ABORTIFHUNG, (uint)timeout, IntPtr.Zero);
        }

        /// <summary>
        /// textLength includes the terminating null, so at most textLength - 1 characters return;
        /// with 10, a 12-character title is cut to 9.
        /// </summary>
        internal static string GetWindowText(IntPtr hwnd, int textLength)
        {
            StringBuilder sb = new StringBuilder(textLength);
            GetWindowText(hwnd, sb, textLength);
            return sb.ToString();
        }

        /// <summary>
        /// Makes up to findRetry scans, stopping after the first scan that yields any window whose
        /// title equals windowName exactly and case-sensitively, and sleeping findInterval ms after
        /// each empty scan. Since titles are truncated to windowNameCount - 1 characters,
        /// windowNameCount must exceed windowName's length for a match.
        /// </summary>
        internal static List<IntPtr> FindWindowRetry(Process process, string windowName, int windowNameCount, int findInterval, int findRetry)
        {
            List<IntPtr> windows = new List<IntPtr>();

            for(int index = 0; index < findRetry; index++)
            {
                foreach (IntPtr hwnd in EnumerateProcessWindowHandles(process))
                {
                    if (GetWindowText(hwnd, windowNameCount).Equals(windowName))
                        windows.Add(hwnd);
                }

                // Check Window Break and go to next step.
                if (windows.Count > 0)
                    break;

                Task.Delay(findInterval).Wait();
            }

            return windows;
        }
    }
}
