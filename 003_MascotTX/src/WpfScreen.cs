using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Mascot_TX
{
    /// <summary>
    /// A monitor seen in WPF units: the Windows Forms Screen bounds divided by the DPI scale.
    /// </summary>
    public class WpfScreen
    {
        private readonly Screen screen;
        private readonly DpiScale dpiScale;

        private WpfScreen(Screen screen, DpiScale dpiScale)
        {
            this.screen = screen;
            this.dpiScale = dpiScale;
        }

        /// <summary>
        /// The monitor holding the largest part of the window; the primary monitor when the window
        /// has no handle yet.
        /// </summary>
        public static WpfScreen GetScreenFrom(Window window, DpiScale dpiScale)
        {
            return new WpfScreen(Screen.FromHandle(new WindowInteropHelper(window).Handle), dpiScale);
        }

        /// <summary>
        /// The monitor's bounds in device-independent pixels, comparable with Window.Left/Top.
        /// </summary>
        public Rect DeviceBounds
        {
            get
            {
                System.Drawing.Rectangle bounds = screen.Bounds;
                return new Rect(bounds.X / dpiScale.DpiScaleX, bounds.Y / dpiScale.DpiScaleY,
                    bounds.Width / dpiScale.DpiScaleX, bounds.Height / dpiScale.DpiScaleY);
            }
        }
    }
}
