/*
 * Static helpers for the pet's WPF window that add Win32 extended styles, test whether a rectangle
 * lies on a monitor's working area, work out which screen edge a window sits against, pick a
 * random start point and clamp each movement step to the current screen. WinForms working areas
 * are in device pixels. Most helpers divide them by the WPF DpiScale before comparing them with
 * window coordinates. IsOnScreen(Point, Size, ...), WindowSide_Multi and Point_WindowSide compare
 * the raw working areas instead. Each public method catches and logs its own exceptions and then
 * returns a fallback value (false, Zero, Left, Inside, an empty rectangle or a default point)
 * instead of throwing. WindowPosition_Correction reads the static
 * MainWindowViewModel.currentScreen and MainWindow.tempWindow, so these must be set before it is
 * called.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;

namespace Mascot_TX
{
    public class WindowHelper
    {
        /// <summary>
        /// Index passed to GetWindowLong/SetWindowLong; GWL_EXSTYLE (-20) is the Win32 index that
        /// selects the extended window style.
        /// </summary>
        public enum GetWindowLongFields
        {
            GWL_EXSTYLE = -20
        }

        /// <summary>
        /// Marked as flags so several styles can be OR-ed into one argument for SetWindowExStyle,
        /// which ORs them into the style the window already has.
        /// </summary>
        [Flags]
        public enum ExtendedWindowStyles
        {
            WS_EX_TOOLWINDOW = 0x00000080,
            WS_EX_TOPMOST = 0x00000008,
        }

        /// <summary>
        /// Writes a window long and returns the previous value, picking the 32-bit or pointer-sized
        /// API by process bitness. A previous value of zero is legitimate, so zero counts as
        /// failure only together with a nonzero last error. That is why the error is cleared first.
        /// On failure the Win32Exception is caught and logged right here, and callers get
        /// IntPtr.Zero.
        /// </summary>
        public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            int error = 0;
            IntPtr result = IntPtr.Zero;
            try
            {
                // Win32 SetWindowLong doesn't clear error on success
                WinApiHelper.SetLastError(0);

                // A pointer size of 4 means a 32-bit process, so the new value is narrowed to
                // Int32 for the plain SetWindowLong call.
                if (IntPtr.Size == 4)
                {
                    // use SetWindowLong
                    Int32 tempResult = WinApiHelper.IntSetWindowLong(hWnd, nIndex, IntPtrToInt32(dwNewLong));
                    // The last error is read immediately after the call, before any other API call
                    // can overwrite it.
                    error = Marshal.GetLastWin32Error();
                    result = new IntPtr(tempResult);
                }
                else
                {
                    // use SetWindowLongPtr
                    result = WinApiHelper.IntSetWindowLongPtr(hWnd, nIndex, dwNewLong);
                    error = Marshal.GetLastWin32Error();
                }

                // Only the combination of a zero result and a nonzero error is treated as failure;
                // a zero result with error 0 just means the old value was zero.
                if ((result == IntPtr.Zero) && (error != 0))
                {
                    throw new System.ComponentModel.Win32Exception(error);
                }
            }
            catch (Exception e)
            {
                Logger.log_error("Error : " + e.ToString(), 0, MethodBase.GetCurrentMethod());
            }

            return result;
        }



        /// <summary>
        /// Adds style bits without clearing any: the current extended style is read, OR-ed with
        /// windowStyle and written back. WindowInteropHelper.Handle is Zero until the window's HWND
        /// exists, so this only takes effect once the window has been created.
        /// </summary>
        public static void SetWindowExStyle(Window window, ExtendedWindowStyles windowStyle)
        {
            try
            {
                var helper = new WindowInteropHelper(window);
                var style = WinApiHelper.GetWindowLong(helper.Handle, (int)GetWindowLongFields.GWL_EXSTYLE);
                // Extended-style flags fit in 32 bits, so the value is handled as an int and
                // widened back to IntPtr for the write.
                var exStyle = (int)style;
                exStyle |= (int)windowStyle;
                SetWindowLong(helper.Handle, (int)GetWindowLongFields.GWL_EXSTYLE, (IntPtr)exStyle);
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }

        /// <summary>
        /// Converts via Int64 so the call works for either pointer size; the cast to int keeps the
        /// low 32 bits, which hold the whole value in a 32-bit process.
        /// </summary>
        private static int IntPtrToInt32(IntPtr intPtr)
        {
            return (int)intPtr.ToInt64();
        }




        /// <summary>
        /// Checks a rectangle in WPF units against working areas divided by the DPI scale. With
        /// isFullWindow the whole rectangle must fit inside one working area; otherwise only its
        /// top-left point must fall inside. A null currnetScreen tests every monitor with the same
        /// dpiScale and returns true at the first match. Example: working area 0,0,2560,1400 at
        /// scale 1.25 becomes 0,0,2048,1120. A 100x100 window at (2000,100) fails the full test
        /// because its right edge is 2100, but it passes the point test.
        /// </summary>
        public static bool IsOnScreen(Rectangle windowRect, bool isFullWindow, DpiScale dpiScale, MainWindowViewModel.ScreenInfo currnetScreen = null)
        {
            // 是否脱离屏幕范围
            try
            {
                double dpiScaleX = dpiScale.DpiScaleX;
                double dpiScaleY = dpiScale.DpiScaleY;
                if (currnetScreen == null)
                {
                    foreach (var screen in System.Windows.Forms.Screen.AllScreens)
                    {
                        Rectangle workingArea = new Rectangle((int)(screen.WorkingArea.Left / dpiScaleX), (int)(screen.WorkingArea.Top / dpiScaleY), (int)(screen.WorkingArea.Width / dpiScaleX), (int)(screen.WorkingArea.Height / dpiScaleY));
                        if (isFullWindow)
                        {
                            if (workingArea.Contains(windowRect))
                            {
                                return true;
                            }
                            // In full-window mode a partial overlap never counts, so the point
                            // test is skipped and the next monitor is tried.
                            continue;
                        }
                        // Rectangle.Contains(Point) excludes the right and bottom edges, so a
                        // top-left point exactly on the working area's right or bottom border
                        // counts as off screen.
                        System.Drawing.Point LeftTop = new System.Drawing.Point(windowRect.Left, windowRect.Top);
                        if (workingArea.Contains(LeftTop))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    Rectangle workingArea = new Rectangle((int)(currnetScreen.screen.WorkingArea.Left / dpiScaleX), (int)(currnetScreen.screen.WorkingArea.Top / dpiScaleY), (int)(currnetScreen.screen.WorkingArea.Width / dpiScaleX), (int)(currnetScreen.screen.WorkingArea.Height / dpiScaleY));
                    if (isFullWindow)
                    {
                        if (workingArea.Contains(windowRect))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        System.Drawing.Point LeftTop = new System.Drawing.Point(windowRect.Left, windowRect.Top);
                        if (workingArea.Contains(LeftTop))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                Logger.log_error("Error : " + e.ToString(), 0, MethodBase.GetCurrentMethod());
                return false;
            }
        }

        /// <summary>
        /// Sums, in raw screen pixels with no DPI scaling, the area of the rectangle that overlaps
        /// each working area (or only current). It is on screen when that sum is strictly greater
        /// than MinPercentOnScreen of the rectangle's own area. Example: a 100x100 rectangle with a
        /// 30x100 strip on screen gives 3000 &gt; 100*100*0.2 = 2000, so it returns true. A
        /// zero-sized rectangle always gives 0 &gt; 0, which is false.
        /// </summary>
        public static bool IsOnScreen(System.Drawing.Point RecLocation, System.Drawing.Size RecSize, System.Windows.Forms.Screen current = null, double MinPercentOnScreen = 0.2)
        {
            try
            {
                double TempOnScreenArea = 0;
                Rectangle Rec_app = new Rectangle(RecLocation, RecSize);
                if (current == null)
                {
                    foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
                    {
                        Rectangle Rec_app_OnScreen = Rectangle.Intersect(Rec_app, screen.WorkingArea);
                        // Rectangle.Intersect returns an empty rectangle when there is no overlap,
                        // so a zero width or height means nothing of this area is on this screen.
                        if (Rec_app_OnScreen.Width != 0 & Rec_app_OnScreen.Height != 0)
                        {
                            //有交集(有东西在屏幕上)
                            TempOnScreenArea += Rec_app_OnScreen.Width * Rec_app_OnScreen.Height;
                        }
                    }
                }
                else
                {
                    Rectangle Rec_app_OnScreen = Rectangle.Intersect(Rec_app, current.WorkingArea);
                    if (Rec_app_OnScreen.Width != 0 & Rec_app_OnScreen.Height != 0)
                    {
                        //有交集(有东西在屏幕上)
                        TempOnScreenArea += Rec_app_OnScreen.Width * Rec_app_OnScreen.Height;
                    }
                }
                // The comparison is strict, so exactly 20% on screen with the default threshold
                // still returns false.
                return TempOnScreenArea > Rec_app.Width * Rec_app.Height * MinPercentOnScreen ? true : false;
            }
            catch (Exception e)
            {
                Logger.log_error("Error : " + e.ToString(), 0, MethodBase.GetCurrentMethod());
                return false;
            }

        }

        /// <summary>
        /// Classifies a rectangle in raw device pixels against the leftmost and rightmost monitors
        /// found by Point_WindowSide. A copy shifted right by its own width is tested against the
        /// leftmost working area, and if any overlap remains the result is Left. Otherwise a copy
        /// shifted left by its width is tested against the rightmost area for Right. When neither
        /// overlaps, and also on error, the result is Left, not Inside.
        /// </summary>
        public static WindowPosition WindowSide_Multi(System.Drawing.Point RecLocation, System.Drawing.Size RecSize)
        {
            /*目前只支持紧贴屏幕边缘的移动(Top和Buttom暂不适用)*/
            try
            {
                //Window紧靠Left边时
                Rectangle Rec_Left = new Rectangle(new System.Drawing.Point(RecLocation.X + RecSize.Width, RecLocation.Y), RecSize);
                // Left comes from the working area with the smallest X across all monitors.
                Rectangle ScreenRec = Point_WindowSide(WindowPosition.Left);
                Rectangle SideIntersection = Rectangle.Intersect(Rec_Left, ScreenRec);
                if (SideIntersection.Width != 0 & SideIntersection.Height != 0)
                {
                    //判断给出的坐标是否贴在最左侧屏幕的左侧
                    return WindowPosition.Left;
                }
                //Window紧靠Right边时
                Rectangle Rec_Right = new Rectangle(new System.Drawing.Point(RecLocation.X - RecSize.Width, RecLocation.Y), RecSize);
                // Right comes from the working area with the largest X across all monitors.
                Rectangle ScreenRec_Right = Point_WindowSide(WindowPosition.Right);
                Rectangle SideIntersection_Right = Rectangle.Intersect(Rec_Right, ScreenRec_Right);
                if (SideIntersection_Right.Width != 0 & SideIntersection_Right.Height != 0)
                {
                    //判断给出的坐标是否贴在最右侧屏幕的右侧
                    return WindowPosition.Right;
                }
                return WindowPosition.Left;
            }
            catch (Exception e)
            {
                Logger.log_error("Error : " + e.ToString(), 0, MethodBase.GetCurrentMethod());
                return WindowPosition.Left;

            }



        }

        /// <summary>
        /// Uses the same shifted-copy tests as WindowSide_Multi, but against one screen's working
        /// area divided by its DPI scale, and returns Inside when neither copy overlaps. The left
        /// test runs first, so any rectangle whose right-shifted copy overlaps the area reports
        /// Left. Example: on an area spanning 0..1920, a window at X=500 with width 100 shifts to
        /// 600..700, which overlaps, so the result is Left.
        /// </summary>
        public static WindowPosition WindowSide(System.Drawing.Point RecLocation, System.Drawing.Size RecSize, MainWindowViewModel.ScreenInfo currnetScreenInfo)
        {
            /*目前只支持紧贴屏幕边缘的移动(Top和Buttom暂不适用)*/
            try
            {
                double X_Scale = currnetScreenInfo.mDpiScale.DpiScaleX;
                double Y_Scale = currnetScreenInfo.mDpiScale.DpiScaleY;
                System.Windows.Forms.Screen current = currnetScreenInfo.screen;
                // Dividing by +X_Scale and multiplying by 1 is plain division, so this rectangle
                // holds the working area in the same DPI-divided units as the window.
                System.Drawing.Rectangle devicePixelScreen = new System.Drawing.Rectangle(new System.Drawing.Point((int)(current.WorkingArea.Location.X / +X_Scale * 1), (int)(current.WorkingArea.Location.Y / +Y_Scale * 1)), new System.Drawing.Size((int)(current.WorkingArea.Width / +X_Scale * 1), (int)(current.WorkingArea.Height / +Y_Scale * 1)));

                //Window紧靠Left边时
                Rectangle Rec_Left = new Rectangle(new System.Drawing.Point(RecLocation.X + RecSize.Width, RecLocation.Y), RecSize);
                Rectangle ScreenRec = Rectangle.Intersect(Rec_Left, devicePixelScreen);
                if (ScreenRec.Width != 0 & ScreenRec.Height != 0)
                {
                    //判断给出的坐标是否贴在最左侧屏幕的左侧
                    return WindowPosition.Left;
                }
                //Window紧靠Right边时
                Rectangle Rec_Right = new Rectangle(new System.Drawing.Point(RecLocation.X - RecSize.Width, RecLocation.Y), RecSize);
                Rectangle ScreenRec_Right = Rectangle.Intersect(Rec_Right, devicePixelScreen);
                if (ScreenRec_Right.Width != 0 & ScreenRec_Right.Height != 0)
                {
                    //判断给出的坐标是否贴在最右侧屏幕的右侧
                    return WindowPosition.Right;
                }
                // Inside is returned only when neither shifted copy touches this screen's working
                // area.
                return WindowPosition.Inside;
            }
            catch (Exception e)
            {
                Logger.log_error("Error : " + e.ToString(), 0, MethodBase.GetCurrentMethod());
                return WindowPosition.Inside;
            }



        }

        /// <summary>
        /// Picks a monitor's working area by X position. Left returns the one with the smallest X.
        /// Top and Right share a branch and both return the one with the largest X. For equal X the
        /// first monitor in AllScreens wins. Buttom, and any other value, returns an empty
        /// Rectangle.
        /// </summary>
        public static Rectangle Point_WindowSide(WindowPosition windowPosition)
        {
            Rectangle rec = new Rectangle();
            try
            {
                switch (windowPosition)
                {
                    case WindowPosition.Left:
                        //指定方向上最靠近的屏幕
                        foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
                        {
                            // An empty rectangle marks that nothing has been chosen yet, so the
                            // first monitor enumerated becomes the initial candidate.
                            if (rec == Rectangle.Empty)
                            {
                                rec = screen.WorkingArea;
                            }
                            else
                            {
                                if (screen.WorkingArea.X < rec.X)
                                {
                                    rec = screen.WorkingArea;
                                }
                            }
                        }
                        break;
                    case WindowPosition.Top:
                    case WindowPosition.Right:
                        //指定方向上最靠近的屏幕
                        foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
                        {
                            if (rec == Rectangle.Empty)
                            {
                                rec = screen.WorkingArea;
                            }
                            else
                            {
                                if (screen.WorkingArea.X > rec.X)
                                {
                                    rec = screen.WorkingArea;
                                }
                            }
                        }
                        break;
                    case WindowPosition.Buttom:
                        break;
                }

            }
            catch (Exception e)
            {
                Logger.log_error("Error : " + e.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            return rec;
        }

        /// <summary>
        /// 为桌宠分配初始坐标
        /// </summary>
        public static System.Drawing.Point Random_Position(Screen screen, Rectangle appRectangle, DpiScale dpiScale)
        {
            // The fallback point is the working-area origin in WPF units plus 50,50. It is kept if
            // the random pick below throws.
            double Xscale = dpiScale.DpiScaleX;
            double Yscale = dpiScale.DpiScaleY;
            System.Drawing.Point randomCoordinate = new System.Drawing.Point((int)(screen.WorkingArea.X / Xscale) + 50, (int)(screen.WorkingArea.Y / Yscale) + 50);
            try
            {
                // The candidate offsets run from 0 to the scaled working-area width minus the app
                // width minus 1, which keeps the app inside horizontally. Example: a 1920-wide
                // area at scale 1.0 and a 200-wide app give offsets 0..1719. If the app is wider
                // than the area, Enumerable.Range throws on the negative count. If the widths are
                // equal, First throws on an empty sequence. In both cases the fallback point is
                // used.
                int xOffset = Enumerable.Range(0, (int)(screen.WorkingArea.Width / Xscale) - appRectangle.Width).OrderBy(n => n * n * (new Random()).Next()).First();
                // Vertical offset, chosen the same way from the scaled working-area height minus
                // the app height.
                int yOffset = Enumerable.Range(0, (int)(screen.WorkingArea.Height / Yscale) - appRectangle.Height).OrderBy(n => n * n * (new Random()).Next()).First();
                randomCoordinate = new System.Drawing.Point((int)(screen.WorkingArea.X / Xscale) + xOffset,
                                                    (int)(screen.WorkingArea.Y / Yscale) + yOffset);
            }
            catch (Exception e)
            {
                Logger.log_error("Error : " + e.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            return randomCoordinate;

        }

        /// <summary>
        /// Snaps the view model's Windows_Left to an edge of the current screen in WPF units. Left
        /// uses the working area's left edge. Right uses the working area's right edge minus
        /// Windows_Width. Other values change nothing. Example: X=1920, width 2560, scale 1.25 and
        /// Windows_Width 200 give 1536 + 2048 - 200 = 3384.
        /// </summary>
        public static void WindowPosition_Correction(WindowPosition windowSide)
        {
            try
            {
                double X_Scale = MainWindowViewModel.currentScreen.mDpiScale.DpiScaleX;
                double Y_Scale = MainWindowViewModel.currentScreen.mDpiScale.DpiScaleY;
                System.Drawing.Point RecLocation = new System.Drawing.Point((int)MainWindow.tempWindow.Left, (int)MainWindow.tempWindow.Top);
                System.Drawing.Size RecSize = new System.Drawing.Size((int)MainWindow.tempWindow.Width, (int)MainWindow.tempWindow.Height);
                if (windowSide == WindowPosition.Left)
                {
                    //窗口靠左时
                    MainWindowViewModel.MainWindowViewModelHelper.Windows_Left = MainWindowViewModel.currentScreen.screen.WorkingArea.X / X_Scale;
                }
                else if (windowSide == WindowPosition.Right)
                {
                    //窗口靠右时
                    MainWindowViewModel.MainWindowViewModelHelper.Windows_Left = MainWindowViewModel.currentScreen.screen.WorkingArea.X / X_Scale + (MainWindowViewModel.currentScreen.screen.WorkingArea.Width / X_Scale) - MainWindowViewModel.MainWindowViewModelHelper.Windows_Width;
                }
            }
            catch (Exception e)
            {
                Logger.log_error("Error : " + e.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Result of CalculateNewPosition. X and Y are in WPF units. WindowSide_X/Y stay Inside
        /// unless that axis hit a working-area edge. isReachTarget is set when a move step passed
        /// its target distance.
        /// </summary>
        public class NewWindowPostion
        {
            public double X;
            public double Y;
            public WindowPosition WindowSide_X;
            public WindowPosition WindowSide_Y;
            public bool isReachTarget;
        }

        /// <summary>
        /// 计算桌宠窗体的位置
        /// </summary>
        /// <param name="offset_X">移动的像素</param>
        /// <param name="offset_Y">移动的像素</param>
        /// <param name="collisionValue">碰撞的阈值</param>
        public static NewWindowPostion CalculateNewPosition(double offset_X, double offset_Y, System.Windows.Size collisionValue, Window currentWindow, MainWindowViewModel.ScreenInfo currnetScreen, MoveParameters moveParameters = null)
        {
            // Created before the try, so if the calculation throws, the caller gets X = 0, Y = 0,
            // Inside on both axes and isReachTarget false.
            var newWindowPostion = new NewWindowPostion();
            try
            {
                double X_Scale = currnetScreen.mDpiScale.DpiScaleX;
                double Y_Scale = currnetScreen.mDpiScale.DpiScaleY;
                // The proposed position is the window's current Left/Top plus this step's offset,
                // in WPF units.
                var _X = currentWindow.Left + offset_X;
                var _Y = currentWindow.Top + offset_Y;

                // Half of collisionValue is the margin: the window counts as hitting an edge once
                // it comes within that distance of the working-area border.
                var collisionValue_width = collisionValue.Width / 2;
                var collisionValue_height = collisionValue.Height / 2;

                // Each axis is checked only when it moves. An axis with a zero offset keeps its
                // current coordinate and stays Inside, even if the window already sits on that
                // edge.
                if (offset_X != 0)
                {
                    // Example: working-area X = 0 and collision width 20 give a margin of 10. A
                    // Left of 15 with an offset of -6 gives 9 <= 10, so the window snaps to 0 and
                    // is marked Left.
                    if (_X - collisionValue_width <= currnetScreen.screen.WorkingArea.X / X_Scale)
                    {
                        _X = currnetScreen.screen.WorkingArea.X / X_Scale;
                        newWindowPostion.WindowSide_X = WindowPosition.Left;

                    }
                    else if (_X + currentWindow.Width + collisionValue_width >= currnetScreen.screen.WorkingArea.X / X_Scale + currnetScreen.screen.WorkingArea.Width / X_Scale)
                    {
                        // Clamps so the window's right side sits exactly on the working area's
                        // right border.
                        _X = currnetScreen.screen.WorkingArea.X / X_Scale + (currnetScreen.screen.WorkingArea.Width / X_Scale) - currentWindow.Width;
                        newWindowPostion.WindowSide_X = WindowPosition.Right;
                    }
                    else
                    {
                        // The target check runs only when no edge was hit on this axis. Once the
                        // window is farther than Distance_X from SourcePoint, it is placed on
                        // TargetPoint.X and the move is flagged as reached.
                        if (moveParameters != null)
                        {
                            if (Math.Abs(_X - moveParameters.SourcePoint.X) > (moveParameters.Distance_X))
                            {
                                newWindowPostion.isReachTarget = true;
                                _X = moveParameters.TargetPoint.X;
                            }
                        }
                    }
                }
                if (offset_Y != 0)
                {
                    // Same margin test as the X axis, against the top border; a hit snaps to the
                    // top and is marked Top.
                    if (_Y - collisionValue_height <= currnetScreen.screen.WorkingArea.Y / Y_Scale)
                    {
                        _Y = currnetScreen.screen.WorkingArea.Y / Y_Scale;
                        newWindowPostion.WindowSide_Y = WindowPosition.Top;


                    }
                    else if (_Y + currentWindow.Height + collisionValue_height >= currnetScreen.screen.WorkingArea.Y / Y_Scale + currnetScreen.screen.WorkingArea.Height / Y_Scale)
                    {
                        // Clamps so the window's bottom sits exactly on the working area's bottom
                        // border, marked Buttom.
                        _Y = currnetScreen.screen.WorkingArea.Y / Y_Scale + (currnetScreen.screen.WorkingArea.Height / Y_Scale) - currentWindow.Height;
                        newWindowPostion.WindowSide_Y = WindowPosition.Buttom;
                    }
                    else
                    {
                        if (moveParameters != null)
                        {
                            // As on the X axis, passing Distance_Y from SourcePoint snaps the
                            // window to TargetPoint.Y and sets isReachTarget.
                            if (Math.Abs(_Y - moveParameters.SourcePoint.Y) > (moveParameters.Distance_Y))
                            {
                                newWindowPostion.isReachTarget = true;
                                _Y = moveParameters.TargetPoint.Y;
                            }
                        }
                    }
                }
                newWindowPostion.X = _X;
                newWindowPostion.Y = _Y;
            }
            catch (Exception e)
            {
                Logger.log_error("Error : " + e.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            return newWindowPostion;
        }

        /// <summary>
        /// Brings the window hosting the given visual to the foreground and returns the Win32
        /// result. A visual not shown in a window has no source, so IntPtr.Zero is passed and the
        /// API's return value decides the result. A presentation source that is not an HwndSource
        /// fails the cast, which is caught and logged, and the method returns false.
        /// </summary>
        public static bool SetUI2Foreground(Visual UI)
        {
            bool re = false;
            try
            {

                IntPtr hwnd = IntPtr.Zero;
                HwndSource presentationSource = (HwndSource)HwndSource.FromVisual(UI);
                if (presentationSource != null)
                {
                    hwnd = presentationSource.Handle;
                }
                re = WinApiHelper.SetForegroundWindow(hwnd);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            return re;
        }







        /// <summary>
        /// Inside is the first member, so it is the default value of the WindowSide_X/Y fields of a
        /// new NewWindowPostion.
        /// </summary>
        public enum WindowPosition
        {
            Inside, Left, Top, Right, Buttom
        }








    }
}
