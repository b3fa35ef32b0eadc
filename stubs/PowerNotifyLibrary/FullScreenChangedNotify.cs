// Stand-in for FullScreenChangedNotify of PowerNotifyLibrary.dll, an outside library no package
// registry serves. It registers the window as an appbar (SHAppBarMessage ABM_NEW, no screen space
// reserved) so the shell sends ABN_FULLSCREENAPP when a full-screen app opens or closes.
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace PowerNotifyLibrary
{
    /// <summary>
    /// Reports full-screen apps opening or closing.
    /// </summary>
    public class FullScreenChangedNotify
    {
        private const int ABM_NEW = 0;
        private const int ABM_REMOVE = 1;
        private const int ABN_FULLSCREENAPP = 2;
        private const int WM_DESTROY = 0x0002;
        private const int MONITOR_DEFAULTTONEAREST = 2;

        private int callbackMessage;

        /// <summary>
        /// Raised on the window's thread when a full-screen app opens or closes.
        /// </summary>
        public event EventHandler<FullScreenChangedEventArgs> FullScreenChangedNotifyEventHandler;

        /// <summary>
        /// Registers hwnd for the shell's appbar notifications and hooks its messages. Returns false
        /// when either fails.
        /// </summary>
        public bool Initialize(IntPtr hwnd)
        {
            try
            {
                HwndSource source = HwndSource.FromHwnd(hwnd);
                if (source == null)
                {
                    return false;
                }
                callbackMessage = RegisterWindowMessage("PowerNotifyLibrary.FullScreenChangedNotify");
                APPBARDATA data = NewAppBarData(hwnd);
                data.uCallbackMessage = callbackMessage;
                if (SHAppBarMessage(ABM_NEW, ref data) == IntPtr.Zero)
                {
                    return false;
                }
                source.AddHook(WndProc);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == callbackMessage && wParam.ToInt64() == ABN_FULLSCREENAPP)
            {
                FullScreenChangedNotifyEventHandler?.Invoke(this, new FullScreenChangedEventArgs
                {
                    hMonitor = MonitorFromWindow(GetForegroundWindow(), MONITOR_DEFAULTTONEAREST),
                    isFullScreen = lParam != IntPtr.Zero
                });
            }
            else if (msg == WM_DESTROY)
            {
                // The appbar registration ends with its window.
                APPBARDATA data = NewAppBarData(hwnd);
                SHAppBarMessage(ABM_REMOVE, ref data);
            }
            return IntPtr.Zero;
        }

        private static APPBARDATA NewAppBarData(IntPtr hwnd)
        {
            return new APPBARDATA { cbSize = Marshal.SizeOf(typeof(APPBARDATA)), hWnd = hwnd };
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left, top, right, bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public int uEdge;
            public RECT rc;
            public IntPtr lParam;
        }

        [DllImport("shell32.dll")]
        private static extern IntPtr SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();
    }

    /// <summary>
    /// The monitor of the full-screen app (the foreground window) and whether a full-screen app is
    /// now open.
    /// </summary>
    public class FullScreenChangedEventArgs : EventArgs
    {
        public IntPtr hMonitor;
        public bool isFullScreen;
    }
}
