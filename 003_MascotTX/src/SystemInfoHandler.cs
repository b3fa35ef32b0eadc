/*
 * Manages the small system-status windows (CPU, RAM, disk, network) shown beside the main window
 * and refreshes them once a second. MenuItemClicked and RestoreWindow create or show one window
 * per info type, place it from the saved config or from GetDefaultWindowPosition, and start the
 * shared timer. Each tick reads values from SystemInfoHelper for the visible windows, can raise a
 * CPU notification, and stops the timer once nothing needs data. FullWindowHandle and
 * FullWindowHandle_AllWindow hide or re-show the windows as one monitor, or every monitor, enters
 * or leaves full-screen use. Uninitialize stops the timer before it releases SystemInfoHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;

namespace Mascot_TX
{
    public class SystemInfoHandler
    {
        /// <summary>
        /// 每隔1秒更新資訊
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// 用於顯示系統資訊的子視窗
        /// </summary>
        public List<SystemStatusWindow> systemWindowList;

        /// <summary>
        /// 父視窗
        /// </summary>
        private Window mainWindow;

        private SystemInfoHelper systemInfoHelper;


        private bool _isSendNotify = false;
        /// <summary>
        /// Setting this to true starts the timer if it is stopped. Setting it to false does not
        /// stop the timer; the next tick stops it once no window is visible.
        /// </summary>
        public bool isSendNotify
        {
            get { return _isSendNotify; }

            set
            {
                if(_isSendNotify != value) { _isSendNotify = value; }

                if(value && !timer.Enabled)
                {
                    timer.Start();
                }
            }
        }
        /// <summary>
        /// Raised on the timer's thread-pool thread with a null sender, once per tick while
        /// isSendNotify is true. Its Value is a boxed double holding the CPU load in percent.
        /// </summary>
        public EventHandler<SystemInfoNotifyEventArgs> SystemInfoNotifyEventHandler;

        public SystemInfoHandler(Window window)
        {
            try
            {
                mainWindow = window;
                systemWindowList = new List<SystemStatusWindow>();

                systemInfoHelper = new SystemInfoHelper();
                // The interval is 1000 ms and AutoReset keeps its default, so UpdateSystemInfo
                // repeats every second until Stop is called. The timer only starts later, through
                // isSendNotify or MenuItemClicked.
                timer = new System.Timers.Timer(1000);
                timer.Elapsed += UpdateSystemInfo;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 解構
        /// </summary>
        public void Uninitialize()
        {
            try
            {
                // The timer is stopped before the helper is uninitialized, so no new tick begins
                // reading from the helper afterwards.
                timer.Stop();
                timer.Dispose();

                foreach (SystemStatusWindow window in systemWindowList)
                {
                    if (window.IsVisible)
                    {
                        window.SetHide(true);
                    }
                }

                systemInfoHelper.Uninitialize();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread every second. Each visible window is refreshed according to
        /// its InfoType, and the RAM, disk and network readings are fetched only when their window
        /// is visible.
        /// </summary>
        public void UpdateSystemInfo(object sender, ElapsedEventArgs e)
        {
            try
            {
                //檢查有幾個子視窗開啟，如果都關掉要停止計時以節省效能
                int openWindowCount = 0;
                object notifyValue = null;  //通知事件傳遞給其他功能用
                // A copy, as the UI thread may add a window meanwhile; IsVisible is read on the
                // window's own thread, since the tick runs on a pool thread.
                foreach (SystemStatusWindow subWindow in systemWindowList.ToArray())
                {
                    if (subWindow.Dispatcher.Invoke(() => subWindow.IsVisible))
                    {
                        openWindowCount++;

                        SystemInfoHelper.SystemInfoType infoType = subWindow.InfoType;
                        switch (infoType)
                        {
                            //CPU負載
                            case SystemInfoHelper.SystemInfoType.CPU:
                                // CPU load is 100 minus the Idle reading; for example, an idle
                                // value of 87.5 gives 12.5. The value is kept so the notification
                                // below can reuse it.
                                double cpuUsage = 100.0 - systemInfoHelper.GetUsage_CPU("Idle");
                                subWindow.UpdateData(cpuUsage);
                                notifyValue = cpuUsage;
                                break;

                            //記憶體資訊
                            case SystemInfoHelper.SystemInfoType.RAM:
                                subWindow.UpdateData(systemInfoHelper.GetMemoryUsage());
                                break;

                            //儲存裝置資訊
                            case SystemInfoHelper.SystemInfoType.DISK:
                                // The disk window receives two updates per tick: usage first, then
                                // the drive data.
                                subWindow.UpdateData(systemInfoHelper.GetDiskUsage());
                                subWindow.UpdateData(systemInfoHelper.GetDiskData());
                                break;

                            case SystemInfoHelper.SystemInfoType.NET:
                                subWindow.UpdateData(systemInfoHelper.GetNetworkStatus());
                                break;
                        }
                    }
                }

                if (isSendNotify)
                {
                    // When no CPU window was visible this tick, the CPU load is read just for the
                    // notification.
                    if (notifyValue == null)
                    {
                        notifyValue = 100.0 - systemInfoHelper.GetUsage_CPU("Idle");
                    }
                    SystemInfoNotifyEventHandler(null, new SystemInfoNotifyEventArgs()
                    {
                        InfoType = SystemInfoHelper.SystemInfoType.CPU,
                        Value = notifyValue
                    });
                    // Counting the notification as an open window keeps the timer running while
                    // notifications are wanted, even when every window is hidden.
                    openWindowCount++;
                }

                // Stopping here is what ends the ticks. MenuItemClicked or isSendNotify starts the
                // timer again.
                if (openWindowCount == 0)
                {
                    timer.Stop();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }


        /// <summary>
        /// 用於動態顯示系統資訊的子視窗。
        /// </summary>
        public bool MenuItemClicked(SystemInfoHelper.SystemInfoType infoType, bool isChecked, MainWindowViewModel.AppConfig appConfig, bool isShowWindow)
        {
            // Returns false only for the None type or an exception. Unchecking a type that has no
            // window still returns true.
            bool result = true;
            try
            {
                // A None request is logged and returns false at once, without touching any window
                // or the timer.
                if (infoType == SystemInfoHelper.SystemInfoType.None)
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Wrong SystemInfoType : {0}", infoType.ToString());
                    return false;
                }

                if (isChecked)
                {
                    // An existing window of this type is reused, so it keeps its current position.
                    // It is only shown when isShowWindow is set.
                    if (systemWindowList.Any(x => x.InfoType == infoType))
                    {
                        SystemStatusWindow subWindow = systemWindowList.FirstOrDefault(x => x.InfoType == infoType);
                        if (subWindow != null && isShowWindow)
                        {
                            subWindow.SetShow(true);
                        }
                    }
                    else
                    {
                        SystemStatusWindow newSubWindow = new SystemStatusWindow(infoType, mainWindow);

                        //生成子視窗
                        newSubWindow.Owner = mainWindow;
                        Rect rect = new Rect();
                        // These defaults apply when the config has no record for the type, so such
                        // a window starts not collapsed.
                        bool isCollapse = false;
                        //檢查是否曾經生成過子視窗
                        if (appConfig.SystemInfowindowList.Any(x => x.systemInfoType == infoType))
                        {
                            var configData = appConfig.SystemInfowindowList.FirstOrDefault(x => x.systemInfoType == infoType);

                            // A saved rectangle is reused only if it lies wholly inside one
                            // screen's working area; otherwise a new spot is chosen. The saved
                            // collapsed state is kept in both cases.
                            if (DpiHelper.IsOnScreen(configData.WindowRect, true, appConfig.mDpiScale))
                            {
                                //資料檔有紀錄，而且視窗在目前螢幕上
                                rect = configData.WindowRect;
                            }
                            else
                            {
                                //資料檔有紀錄，但視窗不在目前螢幕上
                                rect = GetDefaultWindowPosition(newSubWindow.Width, newSubWindow.Height, appConfig);
                            }

                            isCollapse = configData.isCollapse;
                        }
                        else
                        {
                            //資料檔沒有記錄，需要自動生成可顯示的視窗位置。
                            rect = GetDefaultWindowPosition(newSubWindow.Width, newSubWindow.Height, appConfig);
                            appConfig.SystemInfowindowList.Add(new SystemInfoHelper.SystemInfowindowData(infoType, rect)); //寫進Config檔案。
                        }

                        systemWindowList.Add(newSubWindow); //將子視窗加入系統視窗清單。
                        newSubWindow.SetPosition(rect);     //設置子視窗位置。
                        newSubWindow.SetIsCollapse(isCollapse);


                        if (isShowWindow) { newSubWindow.SetShow(true); }    //顯示子視窗
                    }

                    //檢查是否有再跑，如果沒跑就啟動timer。
                    if (!timer.Enabled) { timer.Start(); }

                }
                else
                {
                    //如果isChecked為false，檢查子視窗清單是否有資料。
                    if (systemWindowList.Any(x => x.InfoType == infoType))
                    {
                        // Unchecking only hides the window. It stays in systemWindowList, and its
                        // config record is not changed here.
                        SystemStatusWindow subWindow = systemWindowList.FirstOrDefault(x => x.InfoType == infoType);
                        if (subWindow != null)
                        {
                            subWindow.SetHide(true);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                result = false;
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// 取得系統資訊視窗預設顯示位置
        /// </summary>
        public Rect GetDefaultWindowPosition(double width, double height, MainWindowViewModel.AppConfig appConfig)
        {
            // Width and height are the new window's size. The result uses the same units as the
            // main window's Left and Top.
            Rect pos = Rect.Empty;
            try
            {
                Rect mainWindowRect = new Rect(mainWindow.Left, mainWindow.Top, mainWindow.Width, mainWindow.Height);
                int gap = 5;

                // Candidates are tried in order: left of, above, right of and below the main
                // window, each 5 units away. Example: a main window at (100, 100) sized 200 by 300
                // and a 150 by 80 window give a left candidate at x = -55 and an upper one at y =
                // 15.
                List<Rect> rectList = new List<Rect>
                {
                    //Left
                    new Rect(mainWindowRect.Left - width - gap, mainWindowRect.Top, width, height),
                    //Top
                    new Rect(mainWindowRect.Left, mainWindowRect.Top - height - gap, width, height),
                    //Right
                    new Rect(mainWindowRect.Left + mainWindowRect.Width + gap, mainWindowRect.Top, width, height),
                    //Bottom
                    new Rect(mainWindowRect.Left, mainWindowRect.Top + mainWindowRect.Height + gap, width, height)
                };

                foreach (Rect rect in rectList)
                {
                    //先檢查是否和其他子視窗重複
                    bool isIntersect = false;
                    // A candidate is rejected if it overlaps any window rectangle recorded in the
                    // config, including records of windows that are hidden now.
                    foreach (var data in appConfig.SystemInfowindowList)
                    {
                        if (data.WindowRect.IntersectsWith(rect))
                        {
                            isIntersect = true;
                            break;
                        }

                    }

                    //檢查是否在螢幕上。
                    if (!isIntersect && DpiHelper.IsOnScreen(rect, true, appConfig.mDpiScale))
                    {
                        pos = rect;
                        break;
                    }

                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            // Rect.Empty is returned when all four candidates are rejected or when an exception
            // occurs.
            return pos;
        }


        /// <summary>
        /// 根據需求重新啟用子視窗
        /// </summary>
        public void RestoreWindow(MainWindowViewModel.AppConfig appConfig)
        {
            try
            {
                // Each type here already has a record, so MenuItemClicked takes the branch that
                // reads the saved record and does not add to the list being enumerated. Whether
                // the windows are shown is decided by appConfig.isShowSystemInfoWindow.
                foreach (var data in appConfig.SystemInfowindowList)
                {
                    if (data.isVisible)
                    {
                        MenuItemClicked(data.systemInfoType, true, appConfig, appConfig.isShowSystemInfoWindow);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Hides the status windows on monitor hmonitor while it is full screen and shows the
        /// others again if the config marks them visible. Because it is async void, it returns to
        /// the caller at the first await, and callers cannot await it or see when it finishes.
        /// </summary>
        public async void FullWindowHandle(IntPtr hmonitor, bool isFullScreen, MainWindowViewModel.AppConfig appConfig)
        {
            try
            {
                foreach (SystemStatusWindow window in systemWindowList)
                {
                    List<IntPtr> window_hmonitor = new List<IntPtr>();

                    // The monitor lookup reads window properties, so it runs on the UI dispatcher
                    // and is awaited before its result is used.
                    await Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            window_hmonitor = DpiHelper.GethmonitorFromWindow(window, appConfig.mDpiScale);
                        }
                    ));

                    //檢查子視窗現在是在哪個螢幕
                    if (window_hmonitor.Contains(hmonitor) && isFullScreen
                        || window_hmonitor.Count == 0)
                    {
                        //系統子視窗在全螢幕螢幕上(或者跨多個螢幕)，必須隱藏
                        if (window.IsVisible)
                        {
                            // The condition above reads as (on hmonitor && isFullScreen) || on no
                            // monitor, because && binds tighter than ||. So a window that is on no
                            // monitor is hidden even when isFullScreen is false.
                            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(() =>
                                {
                                    Logger.WriteLog(LogType.DEBUG_LOG, "Hide the subwindow : {0}", window.InfoType.ToString());
                                    window.SetHide(false);
                                }
                            ));
                        }
                    }
                    else
                    {
                        //系統子視窗在視窗模式的螢幕上
                        //檢查設定檔是否顯示
                        bool config_isVisible = true;
                        // A type with no config record is treated as visible.
                        if (appConfig.SystemInfowindowList.Any(x => x.systemInfoType == window.InfoType))
                        {
                            SystemInfoHelper.SystemInfowindowData data = appConfig.SystemInfowindowList.FirstOrDefault(x => x.systemInfoType == window.InfoType);
                            if (data != null)
                            {
                                config_isVisible = data.isVisible;
                            }
                        }

                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            // The visibility check runs inside the dispatched action, on the
                            // window's own thread.
                            if (config_isVisible && !window.IsVisible)
                            {
                                Logger.WriteLog(LogType.DEBUG_LOG, "Show the subwindow : {0}", window.InfoType.ToString());
                                window.SetShow(false);
                            }
                        }
                        ));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Applies the same hide and show logic as FullWindowHandle, but to every window at once
        /// and without checking which monitor each window is on.
        /// </summary>
        public void FullWindowHandle_AllWindow(bool isHideAll, MainWindowViewModel.AppConfig appConfig)
        {
            try
            {
                //若輸入的值是false，代表要顯示視窗。但isShowSystemStatus如果也是false就跳掉
                if(!isHideAll && !MainWindowViewModel.MainWindowViewModelHelper.isShowSystemStatus)
                {
                    Logger.WriteLog(LogType.DEBUG_LOG, "Skip. isShowSystemStatus : {0}", MainWindowViewModel.MainWindowViewModelHelper.isShowSystemStatus);
                    return;
                }

                foreach (SystemStatusWindow window in systemWindowList)
                {
                    //檢查子視窗現在是在哪個螢幕
                    if (isHideAll)
                    {
                        //系統子視窗在全螢幕螢幕上(或者跨多個螢幕)，必須隱藏
                        if (window.IsVisible)
                        {
                            // Hide and show are posted with BeginInvoke and not awaited. When this
                            // method is called from the UI thread, they run only after it returns.
                            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(() =>
                                {
                                    Logger.WriteLog(LogType.DEBUG_LOG, "Hide the subwindow : {0}", window.InfoType.ToString());
                                    window.SetHide(false);
                                }
                            ));
                        }
                    }
                    else
                    {
                        //系統子視窗在視窗模式的螢幕上
                        //檢查設定檔是否顯示
                        bool config_isVisible = true;
                        if (appConfig.SystemInfowindowList.Any(x => x.systemInfoType == window.InfoType))
                        {
                            SystemInfoHelper.SystemInfowindowData data = appConfig.SystemInfowindowList.FirstOrDefault(x => x.systemInfoType == window.InfoType);
                            if (data != null)
                            {
                                config_isVisible = data.isVisible;
                            }
                        }

                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                            {
                                if (config_isVisible && !window.IsVisible)
                                {
                                    Logger.WriteLog(LogType.DEBUG_LOG, "Show the subwindow : {0}", window.InfoType.ToString());
                                    window.SetShow(false);
                                }
                            }
                        ));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Payload of SystemInfoNotifyEventHandler. UpdateSystemInfo sends it with InfoType CPU and
        /// a Value holding the CPU load as a double.
        /// </summary>
        public class SystemInfoNotifyEventArgs
        {
            public SystemInfoHelper.SystemInfoType InfoType;
            public object Value;
        }
    }
}
