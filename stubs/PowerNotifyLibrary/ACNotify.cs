// Stand-in for ACNotify of PowerNotifyLibrary.dll, an outside library no package registry serves.
// It hooks the window's messages: display power changes (RegisterPowerSettingNotification for
// GUID_CONSOLE_DISPLAY_STATE) and the app's own "find the mascot" message 0x1221. The vendor parts
// are inert: dllCheck() returns false and ACNotifyEventHandler is never raised.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace PowerNotifyLibrary
{
    /// <summary>
    /// Window-message notifications for the mascot's main window.
    /// </summary>
    public class ACNotify
    {
        private const int WM_POWERBROADCAST = 0x0218;
        private const int PBT_POWERSETTINGCHANGE = 0x8013;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        /// <summary>
        /// Sent by a second instance of the app (MutexHelper.FindMascot).
        /// </summary>
        private const int WM_FINDMASCOT = 0x1221;
        private static Guid GUID_CONSOLE_DISPLAY_STATE = new Guid("6FE69556-704A-47A0-8F24-C28D936FDA47");

        private IntPtr powerNotifyHandle = IntPtr.Zero;

        /// <summary>
        /// Display power changes; Data is 0 = off, 1 = on, 2 = dimmed.
        /// </summary>
        public event EventHandler<PowerBroadcastEventArgs> PowerBroadcastEventHandler;

        /// <summary>
        /// Raised with sender = the string "FindMascot" when message 0x1221 arrives.
        /// </summary>
        public event EventHandler<MascotMessageEventArgs> MascotMessageEventHandler;

        /// <summary>
        /// Vendor AC-adapter notifications; the stand-in never raises it.
        /// </summary>
#pragma warning disable CS0067 // Never raised: it carries the vendor driver's notifications.
        public event EventHandler<ACNotifyEventArgs> ACNotifyEventHandler;
#pragma warning restore CS0067

        /// <summary>
        /// Hooks the window's message loop; the window must already have its handle. Returns false
        /// when it cannot be hooked.
        /// </summary>
        public bool init(Window window)
        {
            try
            {
                IntPtr hwnd = new WindowInteropHelper(window).Handle;
                HwndSource source = HwndSource.FromHwnd(hwnd);
                if (source == null)
                {
                    return false;
                }
                source.AddHook(WndProc);
                // Without the registration only the display events are missing.
                powerNotifyHandle = RegisterPowerSettingNotification(hwnd, ref GUID_CONSOLE_DISPLAY_STATE, DEVICE_NOTIFY_WINDOW_HANDLE);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks for the vendor's driver, which the stand-in does not have: always false.
        /// </summary>
        public bool dllCheck()
        {
            return false;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_POWERBROADCAST && wParam.ToInt64() == PBT_POWERSETTINGCHANGE && lParam != IntPtr.Zero)
            {
                // POWERBROADCAST_SETTING: GUID PowerSetting, DWORD DataLength, BYTE Data[].
                Guid setting = (Guid)Marshal.PtrToStructure(lParam, typeof(Guid));
                if (setting == GUID_CONSOLE_DISPLAY_STATE)
                {
                    int data = Marshal.ReadInt32(lParam, 20);
                    PowerBroadcastEventHandler?.Invoke(this, new PowerBroadcastEventArgs { Data = data });
                }
            }
            else if (msg == WM_FINDMASCOT)
            {
                MascotMessageEventHandler?.Invoke("FindMascot", new MascotMessageEventArgs { Msg = msg, WParam = wParam, LParam = lParam });
                handled = true;
            }
            return IntPtr.Zero;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterPowerSettingNotification(IntPtr hRecipient, ref Guid PowerSettingGuid, int Flags);

        /// <summary>
        /// Display state from GUID_CONSOLE_DISPLAY_STATE.
        /// </summary>
        public class PowerBroadcastEventArgs : EventArgs
        {
            /// <summary>
            /// 0 = off, 1 = on, 2 = dimmed.
            /// </summary>
            public int Data;
        }

        /// <summary>
        /// The window message that was received.
        /// </summary>
        public class MascotMessageEventArgs : EventArgs
        {
            public int Msg;
            public IntPtr WParam;
            public IntPtr LParam;
        }

        /// <summary>
        /// Arguments of the vendor notification that the stand-in never raises.
        /// </summary>
        public class ACNotifyEventArgs : EventArgs
        {
        }
    }
}
