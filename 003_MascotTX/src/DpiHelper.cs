/*
 * Converts Windows Forms screen and mouse coordinates, which are in physical pixels, into WPF
 * device-independent units by dividing by a DpiScale, and reports where a rectangle lies among the
 * screens. IsOnScreen and GetIntersectScreen rebuild each screen's working area the same way,
 * truncated to whole units, before testing it. GethmonitorFromWindow chains GetIntersectScreen
 * with GethmonitorFromScreen to turn a window's bounds into monitor handles. One DpiScale is
 * applied to all screens. Every method catches and logs its own exceptions and returns a fallback
 * value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;

namespace Mascot_TX
{
    public class DpiHelper
    {
        /// <summary>
        /// Example: a cursor at physical (1920, 1080) with a scale of 1.5 gives (1280, 720). If
        /// reading the position fails, the error is logged and the result stays (0, 0).
        /// </summary>
        public static Point MousePosition(DpiScale dpiScale)
        {
            Point result = new Point();
            try
            {
                System.Drawing.Point p = Control.MousePosition;     //以Windows訂的scal算出來的滑鼠位置。
                double dpiScaleX = dpiScale.DpiScaleX;  //Scale,系統倍率。
                double dpiScaleY = dpiScale.DpiScaleY;  //Scale,系統倍率。

                result = new Point(p.X / dpiScaleX, p.Y / dpiScaleY);    //取到的值要再除以windows設定，才是真正的座標。
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// Returns the screen's working area, which excludes the taskbar, in device-independent
        /// units with each value truncated toward zero. For example, a 2560 by 1400 area at scale
        /// 1.25 becomes 2048 by 1120. On failure it returns Rect.Empty.
        /// </summary>
        public static Rect CurrentScreenRect(MainWindowViewModel.ScreenInfo screenInfo)
        {
            Rect result = Rect.Empty;
            try
            {
                double dpiScaleX = screenInfo.mDpiScale.DpiScaleX;  //Scale,系統倍率。
                double dpiScaleY = screenInfo.mDpiScale.DpiScaleY;  //Scale,系統倍率。
                //螢幕資訊取整數
                result = new Rect(
                   (int)(screenInfo.screen.WorkingArea.Left / dpiScaleX),
                   (int)(screenInfo.screen.WorkingArea.Top / dpiScaleY),
                   (int)(screenInfo.screen.WorkingArea.Width / dpiScaleX),
                   (int)(screenInfo.screen.WorkingArea.Height / dpiScaleY));

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// 指定Rect是否在任何螢幕內
        /// </summary>
        /// <param name="windowRect">指定的Rect。</param>
        /// <param name="isFullWindow">是否需要完全在螢幕中。若是false則只要左上角在任何螢幕中就算true。</param>
        public static bool IsOnScreen(Rect windowRect, bool isFullWindow, DpiScale dpiScale)
        {
            double dpiScaleX, dpiScaleY;

            Rect rect;
            try
            {
                dpiScaleX = dpiScale.DpiScaleX;
                dpiScaleY = dpiScale.DpiScaleY;
                foreach (Screen screen in Screen.AllScreens)
                {
                    //螢幕資訊取整數
                    rect = new Rect(
                       (int)(screen.WorkingArea.Left / dpiScaleX),
                       (int)(screen.WorkingArea.Top / dpiScaleY),
                       (int)(screen.WorkingArea.Width / dpiScaleX),
                       (int)(screen.WorkingArea.Height / dpiScaleY));

                    // The full-window test needs the whole rectangle inside a single working area.
                    // A rectangle that spans two screens fails on both, and the loop moves on.
                    if (isFullWindow)
                    {
                        if (rect.Contains(windowRect))
                        {
                            return true;
                        }
                        continue;
                    }

                    // Otherwise only the top-left corner is tested, so a window that hangs off the
                    // right or bottom edge still counts as on screen.
                    Point p = new Point(windowRect.Left, windowRect.Top);
                    if (rect.Contains(p))
                    {
                        return true;
                    }

                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                return false;
            }

            return false;
        }

        /// <summary>
        /// 取得Rect和螢幕有交集的部分，並回傳有交集的Screen陣列。若無交疊則回傳Empy Screen。
        /// </summary>
        /// <param name="windowRect">Window的起始點和範圍。</param>
        private static List<Screen> GetIntersectScreen(Rect windowRect, DpiScale dpiScale)
        {
            // An empty list means no working area overlaps the rectangle. On an exception, the
            // screens found before it are still returned.
            List<Screen> resultScreenList = new List<Screen>();

            try
            {
                double dpiScaleX = dpiScale.DpiScaleX;
                double dpiScaleY = dpiScale.DpiScaleY;
                Rect rect;
                foreach (Screen screen in Screen.AllScreens)
                {
                    //螢幕資訊取整數
                    rect = new Rect(
                       (int)(screen.WorkingArea.Left / dpiScaleX),
                       (int)(screen.WorkingArea.Top / dpiScaleY),
                       (int)(screen.WorkingArea.Width / dpiScaleX),
                       (int)(screen.WorkingArea.Height / dpiScaleY));

                    if (rect.IntersectsWith(windowRect))
                    {
                        resultScreenList.Add(screen);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return resultScreenList;
        }

        /// <summary>
        /// 回傳視窗所在的hmonitor。可能是多個。
        /// </summary>
        /// <returns>若為空集合，代表這個視窗不在任何螢幕上。</returns>
        public static List<IntPtr> GethmonitorFromWindow(Window window, DpiScale dpiScale)
        {
            // Reads the window's Left, Top, Width and Height, so this must run on the window's
            // dispatcher thread. One handle is added per overlapped screen, so a window spanning
            // two monitors yields two.
            List<IntPtr> hmonitorList = new List<IntPtr>();
            try
            {
                //回傳視窗起點和大小在螢幕上出現幾塊
                List<Screen> screenList = GetIntersectScreen(new Rect(window.Left, window.Top, window.Width, window.Height), dpiScale);
                if (screenList != null)
                {
                    foreach (Screen screen in screenList)
                    {
                        IntPtr hmonitor = GethmonitorFromScreen(screen);
                        hmonitorList.Add(hmonitor);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return hmonitorList;
        }

        public static IntPtr GethmonitorFromScreen(Screen screen)
        {
            IntPtr result = IntPtr.Zero;
            try
            {
                // The handle is read by reflection from Screen's non-public instance field named
                // hmonitor. Single throws unless exactly one field has that name; in that case the
                // error is logged and IntPtr.Zero is returned.
                IntPtr hmonitor = (IntPtr)screen.GetType()
                    .GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                    .Single(pi => pi.Name == "hmonitor")
                    .GetValue(screen);

                result = hmonitor;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return result;
        }
    }
}
