/*
 * Code-behind for the mascot window: it routes window, mouse, keyboard and menu events to the
 * MainWindowViewModel held in dataContext, which holds the config, animation handlers, companion
 * windows and mode flags this code reads and changes. Window_Loaded creates the power, AC and
 * full-screen notifiers, trims the context menu to what the install, mode and debug checks allow,
 * starts the view model and restores system-info windows from a background task. Window_Closing
 * saves the config, tears these objects down and then ends the process in every path. Mouse
 * handlers tell a click from a drag by comparing the window position at press and at release, and
 * in simple mode a single click waits one system double-click time before acting. The alarm and
 * dialog-block windows are repositioned against this window whenever it moves or rescales, and
 * manual updates run on a background task that reports back through four callbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xaml;
using Microsoft.VisualBasic;
using Mascot_TX.ManualUpdate;
using Newtonsoft.Json;
using PowerNotifyLibrary;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using ContextMenu = System.Windows.Controls.ContextMenu;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;

namespace Mascot_TX
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Backing field for dataContext; it stays null until the first read finds a
        /// MainWindowViewModel in DataContext.
        /// </summary>
        private MainWindowViewModel _dataContext;
        private MainWindowViewModel dataContext
        {
            // Lazily casts DataContext on each read while the cache is null, so the first non-null
            // view model found is kept and later DataContext changes are not picked up.
            get
            {
                if (_dataContext == null)
                {
                    _dataContext = this.DataContext as MainWindowViewModel;
                }
                return _dataContext;
            }
            // Assigns only when the reference differs; setting null clears the cache so the next
            // read casts DataContext again.
            set
            {
                if(_dataContext != value)
                {
                    _dataContext = value;
                }
            }
        }

        /// <summary>
        /// Notifier for battery level and on-battery changes; its events are wired only when init
        /// succeeds in Window_Loaded.
        /// </summary>
        public PowerNotify powerNotifyHelper;

        /// <summary>
        /// Notifier for power broadcasts and mascot messages; its AC event is wired only if
        /// dllCheck also passes.
        /// </summary>
        public ACNotify aCNotifyHelper;

        public ForegroundNotify foregroundNotifyHelper;

        /// <summary>
        /// Notifier for full-screen changes, initialized with this window's native handle once the
        /// window is loaded.
        /// </summary>
        public FullScreenChangedNotify fullscreenchangedNotifyHelper;

        /// <summary>
        /// Static references to the most recently constructed window, set first thing in the
        /// constructor.
        /// </summary>
        public static Window tempWindow;

        /// <summary>
        /// True only while DragMove runs for a left-button press; the walk-around menu also resets
        /// it to false.
        /// </summary>
        public static bool isHold = false;

        public static MainWindow tempMainWindow;

        /// <summary>
        /// Delayed single-click task started by Window_MouseUp in simple mode; the right-click menu
        /// opens only when this is null or completed.
        /// </summary>
        public Task lastMouseUpTask;

        /// <summary>
        /// Position of the last left press inside the character grid, used by Window_MouseUp for
        /// the non-minimized click interaction.
        /// </summary>
        public Point LeftClickPosition;

        /// <summary>
        /// Window Left/Top captured at left mouse down; Window_MouseUp compares it with the current
        /// position to tell a click from a drag.
        /// </summary>
        private Point PositionBeforeMoved;

        public NotifyIconHelper myNotifyIconHelper;

        /// <summary>
        /// Context menu loaded from the NotifyIconMenu resource on first use; items are removed
        /// from this one instance, so removals persist.
        /// </summary>
        public ContextMenu RightClickMenu;

        public MainWindow()
        {
            // Both statics point at this instance before anything else runs, so code reached
            // during InitializeComponent can already use them.
            tempWindow = this;
            tempMainWindow = this;
            this.Title = AppInfo.AppTitle;
            // String dictionaries are merged into application resources before
            // InitializeComponent, so the XAML can find its localized strings while it loads.
            LoadMultiLanguage();
            InitializeComponent();
            myNotifyIconHelper = new NotifyIconHelper(this);
            // Read after InitializeComponent so a DataContext assigned by the XAML is already in
            // place.
            if (dataContext == null)
            {
                dataContext = this.DataContext as MainWindowViewModel;
            }
            // Disables the input method editor for this window and turns its state off, so
            // keystrokes reach Window_KeyDown and Window_KeyUp without being composed by an IME.
            InputMethod.SetIsInputMethodEnabled(this, false);
            InputMethod.SetPreferredImeState(this, InputMethodState.Off);
        }

        #region Windows Event

        /// <summary>
        /// Runs once the window has a handle: each setup step depends on the window being loaded,
        /// and any exception skips the remaining steps and is only logged.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Element 0 is the executable path, so the first real argument is at index 1; the
                // finish dialog shows only when that argument matches the manual-update command.
                string[] args = Environment.GetCommandLineArgs();
                if (args.Count() >= 2)
                {
                    if (args[1].Equals(AppInfo.Command_ManualUpdate))
                    {
                        MessageBox.Show(this, FindResource("String_ManualUpdate_Finish").ToString(), FindResource("String_ManualUpdate_DialogTitle").ToString());
                    }
                }

                // A tool-window extended style keeps the window out of the taskbar and the Alt+Tab
                // list.
                WindowHelper.SetWindowExStyle(this, WindowHelper.ExtendedWindowStyles.WS_EX_TOOLWINDOW);

                powerNotifyHelper = new PowerNotify();
                // On init failure the notifier stays created but no view model handlers are
                // attached, so battery changes simply go unreported.
                if (powerNotifyHelper.init(this))
                {
                    powerNotifyHelper.RemainingBatteryChanged += dataContext.RemainingBatteryChanged;
                    powerNotifyHelper.RunningOnBatteryChanged += dataContext.RunningOnBatteryChanged;
                }
                else
                {
                    Logger.log_error("Init PowerNotifyLibrary or ATK fail", 0, MethodInfo.GetCurrentMethod());
                }

                aCNotifyHelper = new ACNotify();
                if (aCNotifyHelper.init(this))
                {
                    aCNotifyHelper.PowerBroadcastEventHandler += dataContext.OnMonitorPowerStateChanged;
                    aCNotifyHelper.MascotMessageEventHandler += this.MascotMessageEvent;
                    // The AC notify handler is attached only when the DLL check also passes; power
                    // broadcasts and mascot messages are wired either way.
                    if (aCNotifyHelper.dllCheck())
                    {
                        aCNotifyHelper.ACNotifyEventHandler += dataContext.ACNotifyEvent;
                    }
                    else
                    {
                        Logger.WriteLog(LogType.DEBUG_LOG, "ACNotify dllCheck fail");
                    }
                }
                else
                {
                    Logger.log_error("Init ACNotify fail", 0, MethodInfo.GetCurrentMethod());
                }

                fullscreenchangedNotifyHelper = new FullScreenChangedNotify();
                // The native handle exists here because Loaded fires after the window source is
                // created.
                if (fullscreenchangedNotifyHelper.Initialize(new WindowInteropHelper(this).Handle))
                {
                    fullscreenchangedNotifyHelper.FullScreenChangedNotifyEventHandler += dataContext.FullScreenChangedNotifyEvent;
                }
                else
                {
                    Logger.WriteLog(LogType.DEBUG_LOG, "Init fullscreenchangedNotifyHelper fail");
                }

                if (RightClickMenu == null)
                {
                    RightClickMenu = (ContextMenu)this.FindResource("NotifyIconMenu");
                }
                // Menu items are removed from the shared menu by name, depending on install
                // status, walk-around support and debug mode; removal cannot be undone later in
                // this code.
                if (RegistryHelper.GetInstallStatus_RLS())
                {
                    NotifyIconHelper.RemoveContextMenuItem(RightClickMenu, "Menu_ManualUpdate");
                }
                if (SupportedModeHelper.WalkAroundModeCheck())
                {
                    SupportedModeHelper.WalkAroundInteractiveModeCheck();
                }
                else
                {
                    NotifyIconHelper.RemoveContextMenuItem(RightClickMenu, "Menu_isWalkAround");
                }

                SupportedModeHelper.LongPressModeCheck();

                SupportedModeHelper.SimpleModeCheck();
                
                SupportedModeHelper.SimpleMode_InfoCheck();

                if (!dataContext.isDebugMode)
                {
                    NotifyIconHelper.RemoveContextMenuItem(RightClickMenu, "Menu_isWalkAway");
                    NotifyIconHelper.RemoveContextMenuItem(RightClickMenu, "Menu_Setting");
                    NotifyIconHelper.RemoveContextMenuItem(RightClickMenu, "Menu_Version");
                }

                var installVer = RegistryHelper.Get(AppInfo.MSI_RegistryPath, Microsoft.Win32.RegistryHive.LocalMachine, "DisplayVersion");
                // The version text changes only if the registry value exists and is a string;
                // otherwise the view model keeps its existing Version.
                if (installVer != null && installVer.GetType() == typeof(string))
                {
                    dataContext.Version = string.Format("Version : {0}", (string)installVer);
                }

                // Start runs before the config is loaded with the current DPI, and the simple-mode
                // and walk-around checks below read appConfig after both.
                dataContext.Start();

                JsonHelper.LoadAppConfig(VisualTreeHelper.GetDpi(this));

                // Handler creation runs on a thread-pool thread; only RestoreWindow is marshalled
                // back to the UI thread.
                Task.Run(() =>
                {
                    // The system status menu may create the handler at the same time.
                    lock (dataContext)
                    {
                        if (dataContext.systemInfoHandler == null)
                        {
                            dataContext.systemInfoHandler = new SystemInfoHandler(this);
                            dataContext.systemInfoHandler.SystemInfoNotifyEventHandler += this.UpdateSystemInfo_Min;
                        }
                    }

                    // BeginInvoke only queues the restore, and Window_Loaded is itself running on
                    // the UI thread, so the restore cannot run before this method returns.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        dataContext.systemInfoHandler.RestoreWindow(dataContext.appConfig);
                    }));
                });

                // Re-enters simple mode when the saved config says so.
                if (dataContext.appConfig.isSimpleMode)
                {
                    dataContext.SimpleModeOnOff(true, false, false);
                }

                // A saved walk-around mode switches the random-animation timer to its walk-around
                // interval.
                if (dataContext.appConfig.isWalkAroundMode)
                {
                    dataContext.randomAnimationHelper.UpdateChangeAnimationInterval(dataContext.randomAnimationHelper.changeAnimationInterval_WalkAround);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Async void so the close animation can be awaited, but Cancel is set before the first
        /// await, because WPF reads it as soon as the handler returns to it.
        /// </summary>
        private async void Window_Closing(object sender, CancelEventArgs e)
        {
            Logger.WriteLog(LogType.TRACE_LOG, "Start");
            try
            {
                // Keeps WPF from closing the window itself; the finally block ends the whole
                // process instead.
                e.Cancel = true;

                // When closing in simple mode, isSimpleMode is cleared only if the pre-display-off
                // value is present and false; a null value leaves the config as is.
                if (dataContext.isMinimized)
                {
                    if (dataContext.isSimpleModeBeforeDisplayOff.HasValue)
                    {
                        if (!dataContext.isSimpleModeBeforeDisplayOff.Value)
                        {
                            Logger.WriteLog(LogType.TRACE_LOG, "!isSimpleModeBeforeDisplayOff => Set the isSimpleMode to false");
                            dataContext.appConfig.isSimpleMode = false;
                        }
                    }
                    // The flag differs between the two branches: true when closing from simple
                    // mode, false otherwise.
                    JsonHelper.SaveAppConfig(true);

                    // Leaves simple mode after the config is saved, so the saved state still
                    // records the mode the user was in.
                    dataContext.SimpleModeOnOff(false, true, false);
                }
                else
                {
                    JsonHelper.SaveAppConfig(false);
                }

                Logger.WriteLog(LogType.TRACE_LOG, "dataContext.Uninitialize");
                // Teardown order: view model, power notifier, tray icon, then the optional close
                // animation; aCNotifyHelper and fullscreenchangedNotifyHelper are not
                // uninitialized here.
                dataContext.Uninitialize();

                Logger.WriteLog(LogType.TRACE_LOG, "powerNotifyHelper.Uninitialize");
                powerNotifyHelper.Uninitialize();

                Logger.WriteLog(LogType.TRACE_LOG, "myNotifyIconHelper.Uninitialize");
                myNotifyIconHelper.Dispose();

                if (dataContext.isPlayCloseAnimation)
                {
                    // Awaiting yields to the dispatcher while the animation plays; the process
                    // exits only after it completes.
                    await dataContext.Window_Closing(sender, e);
                }

                // For a restart the log is closed before the new process starts, and the new
                // instance is launched with the duplicate command argument through the shell.
                if (dataContext.isRestartMascot)
                {
                    Logger.WriteLog(LogType.TRACE_LOG, string.Format("Path of the exe : {0}", AppInfo.BaseExe));

                    Logger.WriteLog(LogType.INFO_LOG, "----------------------------Log End----------------------------");
                    Logger.close();

                    Process.Start(new ProcessStartInfo(AppInfo.BaseExe, AppInfo.Command_duplicate) { UseShellExecute = true });
                }
                else
                {
                    Logger.WriteLog(LogType.INFO_LOG, "----------------------------Log End----------------------------");
                    Logger.close();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
            finally
            {
                // Environment.Exit runs after success or failure alike, so the process always
                // terminates once a close is requested.
                Environment.Exit(0);
            }

            Logger.WriteLog(LogType.TRACE_LOG, "End");
        }

        /// <summary>
        /// On deactivation the actual WS_EX_TOPMOST bit of the main window is logged, when the
        /// config asks for topmost, before the view model reapplies its topmost state.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            try
            {
                if (dataContext.appConfig.isTopMost)
                {
                    // GetWindowLong with GWL_EXSTYLE returns the extended style bits; a non-zero
                    // result of the AND means the topmost flag is currently set.
                    if (((int)WinApiHelper.GetWindowLong(new WindowInteropHelper(Application.Current.MainWindow).Handle, WinApiHelper.GWL_EXSTYLE) & (int)WinApiHelper.SetWindowLong_Flag.WS_EX_TOPMOST) != 0)
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "isTopmost");
                    }
                    else
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "Not Topmost");
                    }
                }

                dataContext.UpdateAppTopmost();

                Logger.WriteLog(LogType.TRACE_LOG, "Update the state of the Topmost : {0}", dataContext.isTopmost);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Resolves which monitor the window is on once the root grid exists, so DPI-dependent code
        /// has a screen from the start.
        /// </summary>
        private void RootGrid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateCurrentScreen();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// One handler for all context-menu items, dispatched by item Name, or by Header text for
        /// the difficulty items; the first matching branch wins.
        /// </summary>
        private void MenuClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var item = sender as MenuItem;
                Logger.WriteLog(LogType.VERBOSE_LOG, "{0} clicked.", item.Name);

                //set main window to foreground after menu item click
                if (item.StaysOpenOnClick == false)
                {
                    WindowHelper.SetUI2Foreground(this);
                }

                if (item.Name == "Menu_Floating")
                {
                    // Shows the window and leaves simple mode if it was in it, passing the current
                    // isMinimized as the first argument.
                    dataContext.SimpleModeOnOff(dataContext.isMinimized, false, true);
                    this.Show();
                    dataContext.isHide = false;
                }
                else if (item.Name == "Menu_Minimize")
                {
                    SetWindowMinimize();
                }
                else if (item.Name == "Menu_StartUp")
                {
                    // IsChecked is read on the UI thread before Task.Run; the background task
                    // writes its opposite to the startup registry setting and then reads the real
                    // value back.
                    var tempisChecked = item.IsChecked;
                    Task.Run(() =>
                    {
                        RegistryHelper.SetWindowsStartUp(!tempisChecked);
                        MainWindowViewModel.MainWindowViewModelHelper.isWindowsStartUp = RegistryHelper.GetWindowsStartUp();
                    });
                }
                else if (item.Name == "Menu_Exit")
                {
                    Close();
                }
                else if (item.Header.ToString().Equals("Hard") || item.Header.ToString().Equals("Normal") || item.Header.ToString().Equals("Easy"))
                {
                    // The difficulty delay comes from the item's CommandParameter; a non-numeric
                    // parameter makes int.Parse throw, which the outer catch logs.
                    MainWindowViewModel.MainWindowViewModelHelper.secretKeyHelper.DifficultyDelay = int.Parse(item.CommandParameter.ToString());
                }
                else if (item.Name == "FindTX")
                {
                    FindMascot();
                }
                else if (item.Name == "Menu_Alarm")
                {
                    AlarmSettingWindow_OnOff();
                }
                else if (item.Name == "Menu_ManualUpdate")
                {
                    ManualUpdateStart();
                }
                else if (item.Name == "Menu_isWalkAround")
                {
                    // Turning walk-around on also clears isHold, so a stale drag flag cannot block
                    // the walk.
                    if (item.IsChecked)
                    {
                        isHold = false;
                        SetWalkAroundOnOff(true);
                    }
                    else
                    {
                        SetWalkAroundOnOff(false);
                    }
                }
                else if (item.Name == "Menu_Setting")
                {
                    // The settings window is created once and owned by this window; later clicks
                    // re-show it if hidden and restore it if minimized.
                    if (dataContext.appSettingWindow == null)
                    {
                        dataContext.appSettingWindow = new AppSettingWindow();
                        dataContext.appSettingWindow.Owner = this;
                    }
                    if (!dataContext.appSettingWindow.IsVisible)
                    {
                        dataContext.appSettingWindow.Show();
                    }
                    if (dataContext.appSettingWindow.WindowState == WindowState.Minimized)
                    {
                        dataContext.appSettingWindow.WindowState = WindowState.Normal;
                    }
                }
                else if (item.Name.Contains("SystemStatus"))
                {
                    // Name and IsChecked are copied before Task.Run because WPF elements may only
                    // be read on their own dispatcher thread.
                    var tempIsChecked = item.IsChecked;
                    var menuItemName = item.Name;
                    Task.Run(() =>
                    {
                        SystemInfoHelper.SystemInfoType infoType = SystemInfoHelper.SystemInfoType.None;

                        // Substring tests run in order CPU, Ram, Storage, Net; a name matching
                        // none leaves the type as None, which is still passed to MenuItemClicked.
                        if (menuItemName.Contains("CPU"))
                        {
                            infoType = SystemInfoHelper.SystemInfoType.CPU;
                        }
                        else if (menuItemName.Contains("Ram"))
                        {
                            infoType = SystemInfoHelper.SystemInfoType.RAM;
                        }
                        else if (menuItemName.Contains("Storage"))
                        {
                            infoType = SystemInfoHelper.SystemInfoType.DISK;
                        }
                        else if (menuItemName.Contains("Net"))
                        {
                            infoType = SystemInfoHelper.SystemInfoType.NET;
                        }

                        // Same lock as in Window_Loaded, so only one of the two paths creates the
                        // handler and subscribes UpdateSystemInfo_Min.
                        lock (dataContext)
                        {
                            if (dataContext.systemInfoHandler == null)
                            {
                                dataContext.systemInfoHandler = new SystemInfoHandler(this);
                                dataContext.systemInfoHandler.SystemInfoNotifyEventHandler += this.UpdateSystemInfo_Min;
                            }
                        }
                        // The click is applied on the UI thread because the handler manipulates
                        // windows it owns.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            dataContext.systemInfoHandler.MenuItemClicked(infoType, tempIsChecked, dataContext.appConfig, true);
                            dataContext.isShowSystemStatus = true;
                        }));
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Shared by the Checked and Unchecked events; the routed event name tells which one fired,
        /// and only Menu_Topmost changes the config.
        /// </summary>
        private void MenuItem_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                //set main window to foreground after menu item click
                WindowHelper.SetUI2Foreground(this);

                var item = sender as MenuItem;
                if (item.Name == "Menu_Topmost")
                {
                    if (e.RoutedEvent.Name == "Checked")
                    {
                        dataContext.appConfig.isTopMost = true;
                    }
                    else if (e.RoutedEvent.Name == "Unchecked")
                    {
                        dataContext.appConfig.isTopMost = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Keeps the alarm-setting and dialog-block windows attached to the mascot as it moves, but
        /// only while they are visible.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            try
            {
                if (dataContext.alarmSettingWindow != null && dataContext.alarmSettingWindow.IsVisible)
                {
                    UpdateAlarmSettingWindowLocation();
                }

                if (dataContext.dialogBlockWindow != null && dataContext.dialogBlockWindow.IsVisible)
                {
                    UpdateDialogBlockWindowLocation();
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Rescales only while the slider is visible, so a value change made while it is hidden
        /// does not rescale the mascot.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                var slider = sender as Slider;
                if (slider.IsVisible)
                {
                    DragtoChangeScale(slider.Value);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Slider_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var slider = sender as Slider;
                // The slider works in percent of the scale: a Scale of 1.25 shows as 125.
                var tempScale = dataContext.Scale * 100;
                if (slider.Value != tempScale)
                {
                    slider.Value = tempScale;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Slider_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                var slider = sender as Slider;

                // Each wheel event moves the value by one percent, up for a positive delta and
                // down otherwise, including a zero delta; the slider clamps the value to its own
                // range.
                if (e.Delta > 0)
                {
                    slider.Value += 1;
                }
                else
                {
                    slider.Value -= 1;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        public void MascotMessageEvent(object sender, ACNotify.MascotMessageEventArgs e)
        {
            try
            {
                // The sender carries the message as a string; a non-string sender throws
                // InvalidCastException, which is logged, and any other text is ignored.
                if (((string)sender).Equals("FindMascot"))
                {
                    FindMascot();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        #endregion Windows Event

        #region Keyboard Event

        /// <summary>
        /// Keyboard handling lives in the view model; this only forwards and logs failures.
        /// Window_KeyUp is also attached to the alarm window.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                dataContext.Window_KeyDown(sender, e);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                dataContext.Window_KeyUp(sender, e);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        #endregion Keyboard Event

        #region Element Event

        /// <summary>
        /// Left when the mouse is in the Window.
        /// </summary>
        private void Window_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // Walk-away mode: if the character is standing or sitting, it walks to the side
                // opposite the mouse; in other actions the mouse entering does nothing.
                if (dataContext.isWalkAway)
                {
                    // The mouse position is converted with the current screen's DPI scale so it
                    // compares directly with Left and Width in window units.
                    Point point = DpiHelper.MousePosition(MainWindowViewModel.currentScreen.mDpiScale);
                    var currentAction = dataContext.AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                    if (currentAction == AnimationTag_Action.Stand || currentAction == AnimationTag_Action.Sit)
                    {
                        double CenterX = this.Left + this.Width / 2;
                        EventParameter tempParameter = new EventParameter();
                        AnimationTag_Action walk;
                        // Example: Left 100 and Width 200 give CenterX 200; a mouse at X 150 is
                        // left of center, so the character walks right, away from it.
                        if (CenterX > point.X)
                        {
                            walk = AnimationTag_Action.Walk_Right;
                        }
                        else
                        {
                            walk = AnimationTag_Action.Walk_Left;
                        }
                        tempParameter.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, walk);
                        dataContext.AnimationHandler_Character.UpdateAnimationImmediately(tempParameter);
                    }
                }
                else if (dataContext.isWalkAround && SupportedModeHelper.isSupport_WalkAroundInteractive)
                {
                    Point point = DpiHelper.MousePosition(MainWindowViewModel.currentScreen.mDpiScale);
                    EventParameter tempParameter = new EventParameter();
                    var currentAction = dataContext.AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;

                    // The window is split into thirds by height: with Top 100 and Height 300 the
                    // head band is Y below 200 and the bottom band is Y above 300.
                    double CenterX = this.Left + this.Width / 2;

                    double top = this.Top + this.Height / 3;
                    double buttom = this.Top + this.Height * 2 / 3;

                    AnimationTag_Action newAction = AnimationTag_Action.none;

                    Logger.WriteLog(LogType.TRACE_LOG, "Current Animation : {0}", currentAction.ToString());

                    // While walking left, a mouse behind the character (right of center) in the
                    // middle band makes it look back; otherwise a mouse in the top band pats the
                    // head and one in the bottom band makes it fall over.
                    if (currentAction == AnimationTag_Action.WalkAround_Left || currentAction == AnimationTag_Action.WalkAround_Left_Run)
                    {
                        // A mouse behind the character but in the top or bottom band, or exactly
                        // on a band edge, leaves newAction as none and nothing changes.
                        if (CenterX < point.X)
                        {
                            if (point.Y > top && point.Y < buttom)
                            {
                                //頭往後轉
                                newAction = AnimationTag_Action.LookBack_L;
                            }
                        }
                        else if (point.Y < top)
                        {
                            //摸頭
                            newAction = AnimationTag_Action.PattingHead_L;
                        }
                        else if (point.Y > buttom)
                        {
                            //趴下
                            newAction = AnimationTag_Action.FallOver_L;
                        }
                    }
                    else if (currentAction == AnimationTag_Action.WalkAround_Right || currentAction == AnimationTag_Action.WalkAround_Right_Run)
                    {
                        // Mirror of the left-walking case: behind means left of center here, and
                        // the _R variants are used.
                        if (CenterX > point.X)
                        {
                            if (point.Y > top && point.Y < buttom)
                            {
                                //頭往後轉
                                newAction = AnimationTag_Action.LookBack_R;
                            }
                        }
                        else if (point.Y < top)
                        {
                            //摸頭
                            newAction = AnimationTag_Action.PattingHead_R;
                        }
                        else if (point.Y > buttom)
                        {
                            //趴下
                            newAction = AnimationTag_Action.FallOver_R;
                        }
                    }

                    // Only a chosen reaction interrupts the current animation; none leaves the
                    // walk running.
                    if (newAction != AnimationTag_Action.none)
                    {
                        tempParameter.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, newAction);
                        dataContext.AnimationHandler_Character.UpdateAnimationImmediately(tempParameter);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Menu_SystemStatus_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each submenu opening re-syncs the checkmarks with the real system-info windows,
                // since they can be closed elsewhere.
                foreach (MenuItem item in ((MenuItem)sender).Items)
                {
                    SystemInfoHelper.SystemInfoType infoType = SystemInfoHelper.SystemInfoType.None;
                    if (item.Name.Contains("CPU"))
                    {
                        infoType = SystemInfoHelper.SystemInfoType.CPU;
                    }
                    else if (item.Name.Contains("Ram"))
                    {
                        infoType = SystemInfoHelper.SystemInfoType.RAM;
                    }
                    else if (item.Name.Contains("Storage"))
                    {
                        infoType = SystemInfoHelper.SystemInfoType.DISK;
                    }
                    else if (item.Name.Contains("Net"))
                    {
                        infoType = SystemInfoHelper.SystemInfoType.NET;
                    }

                    if (infoType != SystemInfoHelper.SystemInfoType.None)
                    {
                        if (dataContext.systemInfoHandler.systemWindowList.Any(x => x.InfoType == infoType))
                        {
                            var window = dataContext.systemInfoHandler.systemWindowList.FirstOrDefault(x => x.InfoType == infoType);
                            var data = dataContext.appConfig.SystemInfowindowList.FirstOrDefault(x => x.systemInfoType == infoType);
                            if(window != null)
                            {
                                // An item is checked when its window is visible now or the config
                                // records it as visible; items whose window is not in the list
                                // keep their current check state.
                                item.IsChecked = window.IsVisible || data.isVisible;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Showing the scale slider closes the dialog-block window for good and drops the
        /// reference; hiding the slider only re-enables showing on a dialog that still exists.
        /// </summary>
        private void ScaleSlider_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (dataContext.dialogBlockWindow != null)
                {
                    if ((bool)e.NewValue)
                    {
                        dataContext.dialogBlockWindow.canShow = false;
                        dataContext.dialogBlockWindow.Close();
                        dataContext.dialogBlockWindow = null;
                    }
                    else
                    {
                        dataContext.dialogBlockWindow.canShow = true;
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // When the mascot is hidden, a visible dialog-block window is closed and released
                // so it does not float alone.
                if (e.NewValue.Equals(false))
                {
                    if (dataContext.dialogBlockWindow != null && dataContext.dialogBlockWindow.IsVisible)
                    {
                        dataContext.dialogBlockWindow.Close();
                        dataContext.dialogBlockWindow = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        #endregion Element Event

        /// <summary>
        /// Finds the monitor under the window and stores it with the window's DPI in the shared
        /// currentScreen and in appConfig.
        /// </summary>
        public void UpdateCurrentScreen()
        {
            try
            {
                var dpi = VisualTreeHelper.GetDpi(this);
                // Left and Top are converted to pixels with the DPI scale; at 150% a Left of 800
                // becomes 1200. Screen.FromRectangle returns the screen that contains most of the
                // rectangle.
                System.Drawing.Point point = new System.Drawing.Point((int)(dataContext.Windows_Left * dpi.DpiScaleX), (int)(dataContext.Windows_Top * dpi.DpiScaleY));
                System.Drawing.Size size = new System.Drawing.Size((int)dataContext.Windows_Width, (int)dataContext.Windows_Height);
                MainWindowViewModel.currentScreen.screen = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(point, size));
                MainWindowViewModel.currentScreen.mDpiScale = VisualTreeHelper.GetDpi(this);

                dataContext.appConfig.mDpiScale = MainWindowViewModel.currentScreen.mDpiScale;

                Logger.log_trace(string.Format("Left : {0}, Top : {1}, Width : {2}, Height : {3}, Screen : {4}", point.X, point.Y, size.Width, size.Height, MainWindowViewModel.currentScreen.screen.DeviceName), MethodInfo.GetCurrentMethod());
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Chooses the string file by substring tests on the current culture name: any zh name
        /// containing cn loads zh-CN, other zh names load zh-TW, and everything else, including a
        /// failure here, loads en.
        /// </summary>
        private void LoadMultiLanguage()
        {
            try
            {
                string language = MultiLanguageHelper.CurrentCulture;
                if (language.Contains("zh") || language.Contains("ZH"))
                {
                    if (language.Contains("cn") || language.Contains("CN"))
                    {
                        LoadLanguageFile("zh-CN");
                    }
                    else
                    {
                        LoadLanguageFile("zh-TW");
                    }
                }
                else
                {
                    LoadLanguageFile("en");
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
                LoadLanguageFile("en");
            }
        }

        /// <summary>
        /// Replaces the language strings: merged dictionaries whose source contains /Strings. are
        /// removed before the new one is added, so only one language stays merged. An empty code
        /// does nothing.
        /// </summary>
        internal void LoadLanguageFile(string languageCode)
        {
            if (!string.IsNullOrEmpty(languageCode))
            {
                //Remove old mergedDictionary
                List<ResourceDictionary> resourceDictionaryToRemove = new List<ResourceDictionary>();
                // Matches are collected first and removed afterwards, because removing from
                // MergedDictionaries while enumerating it would throw.
                foreach (var resourceDictionary in Application.Current.Resources.MergedDictionaries)
                {
                    if (resourceDictionary.Source.ToString().Contains("/Strings."))
                    {
                        resourceDictionaryToRemove.Add(resourceDictionary);
                    }
                }
                foreach (var resourceDictionary in resourceDictionaryToRemove)
                {
                    Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
                }

                ResourceDictionary dict = new ResourceDictionary();
                // The relative URI resolves to a file under the Strings folder named after the
                // code, for example Strings.zh-TW.xaml.
                dict.Source = new Uri("/Strings/Strings." + languageCode + ".xaml", UriKind.Relative);
                Application.Current.Resources.MergedDictionaries.Add(dict);
            }
        }

        /// <summary>
        /// Shows the secret-key overlay with the target and current count when isOpen is true, and
        /// collapses it otherwise; the counts are only logged on close.
        /// </summary>
        public void SecretKeyCount(int MaxCount, int CurrentCount, bool isOpen = true)
        {
            try
            {
                if (isOpen == true)
                {
                    SecretKeyGrid.Visibility = Visibility.Visible;
                    TextBlockMax.Text = string.Format("Max : {0}", MaxCount.ToString());
                    TextBlockCount.Text = CurrentCount.ToString();
                }
                else
                {
                    Logger.log_trace(string.Format("Close SecretKeyGrid, Count:{0}, Max:{1}", CurrentCount, MaxCount), MethodInfo.GetCurrentMethod());
                    SecretKeyGrid.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Toggles between hidden and shown; it returns false only when an exception was caught,
        /// not to report which way it toggled.
        /// </summary>
        public bool SetWindowMinimize()
        {
            try
            {
                // Hiding also hides the alarm window, closes and drops the dialog-block window,
                // and returns an active walk-around to standing.
                if (this.IsVisible)
                {
                    this.Hide();
                    dataContext.isHide = true;

                    if (dataContext.alarmSettingWindow != null)
                    {
                        dataContext.alarmSettingWindow.Hide();
                    }

                    if (dataContext.dialogBlockWindow != null)
                    {
                        dataContext.dialogBlockWindow.Close();
                        dataContext.dialogBlockWindow = null;
                    }
                    if (dataContext.isWalkAround && dataContext.AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround)
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "Stop walk around. (Set to stand)");
                        dataContext.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
                    }
                }
                else
                {
                    // Showing again sets focus and clears isHide, but does not reopen the alarm
                    // window.
                    this.Show();
                    this.Focus();
                    dataContext.isHide = false;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Toggles the alarm-setting window, creating it on first use with the current scale, this
        /// window as owner and Window_KeyUp attached, or else refreshing its scale.
        /// </summary>
        private void AlarmSettingWindow_OnOff()
        {
            try
            {
                if (dataContext.alarmSettingWindow == null)
                {
                    dataContext.alarmSettingWindow = new AlarmSettingWindow(dataContext.Scale);
                    dataContext.alarmSettingWindow.Owner = this;
                    Keyboard.AddKeyUpHandler(dataContext.alarmSettingWindow, Window_KeyUp);
                }
                else
                {
                    dataContext.alarmSettingWindow.Scale = dataContext.Scale;
                }

                UpdateAlarmSettingWindowLocation();

                if (dataContext.alarmSettingWindow.IsVisible)
                    dataContext.alarmSettingWindow.Hide();
                else
                    dataContext.alarmSettingWindow.Show();

                UpdateAlarmSettingWindowLocation();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// A scale of 0.0 means keep the alarm window's current scale; the window is then centered
        /// above the mascot.
        /// </summary>
        private void UpdateAlarmSettingWindowLocation(double scale = 0.0)
        {
            try
            {
                if (dataContext.alarmSettingWindow != null)
                {
                    if (scale != 0.0)
                    {
                        dataContext.alarmSettingWindow.Scale = scale;
                    }
                    // Example: Left 500, Width 200 and alarm Width 300 give 500 - (300 - 200) / 2
                    // = 450, so both windows share a center; Top puts its bottom edge on the
                    // mascot's top edge.
                    dataContext.alarmSettingWindow.Left = this.Left - ((dataContext.alarmSettingWindow.Width - this.Width) / 2);
                    dataContext.alarmSettingWindow.Top = this.Top - dataContext.alarmSettingWindow.Height;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Places the dialog-block window beside the mascot on the right, or on the left when there
        /// is no room, with its bottom at the mascot's mid-height and clamped to the screen top.
        /// </summary>
        public void UpdateDialogBlockWindowLocation(double scale = 0.0)
        {
            try
            {
                // paddingX is always 0 here, so the dialog touches the mascot's side.
                double paddingX = 0.0 * dataContext.Scale;
                if (dataContext.dialogBlockWindow != null)
                {
                    // Example: screen X 0 and width 1920, Left 1700, Width 200 and dialog width
                    // 300 sum to 2200, which is not less than 1920, so Left becomes 1700 - 300 =
                    // 1400.
                    if ((this.Left + this.Width + paddingX + dataContext.dialogBlockWindow.Width) < (DpiHelper.CurrentScreenRect(MainWindowViewModel.currentScreen).X + DpiHelper.CurrentScreenRect(MainWindowViewModel.currentScreen).Width))
                    {
                        dataContext.dialogBlockWindow.Left = this.Left + this.Width + paddingX;
                    }
                    else
                    {
                        dataContext.dialogBlockWindow.Left = this.Left - dataContext.dialogBlockWindow.Width - paddingX;
                    }

                    // Example: Top 100, Height 200 and dialog Height 250 give 100 + 100 - 250 =
                    // -50, which is not above screen Y 0, so Top is set to 0.
                    if ((this.Top + (this.Height / 2) - dataContext.dialogBlockWindow.Height) > DpiHelper.CurrentScreenRect(MainWindowViewModel.currentScreen).Y)
                    {
                        dataContext.dialogBlockWindow.Top = this.Top + (this.Height / 2) - dataContext.dialogBlockWindow.Height;
                    }
                    else
                    {
                        dataContext.dialogBlockWindow.Top = DpiHelper.CurrentScreenRect(MainWindowViewModel.currentScreen).Y;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Converts the slider percent to a scale factor (150 becomes 1.5), stores it in the
        /// config, updates the maximum window size, then rescales and repositions the companion
        /// windows.
        /// </summary>
        private void DragtoChangeScale(double scale) //For slider ScaleSlider.
        {
            try
            {
                var tempScale = (scale / 100);
                dataContext.appConfig.appScale = tempScale;
                MainWindowViewModel.MainWindowViewModelHelper.UpdateWindowMaxSize(tempScale);

                // In simple mode the minimized UI is rebuilt so it picks up the new scale.
                if (dataContext.isMinimized)
                {
                    MainWindowViewModel.MainWindowViewModelHelper.MinimizeUI();
                }

                if (dataContext.dialogBlockWindow != null)
                {
                    dataContext.dialogBlockWindow.UpdateScale(tempScale);
                }

                UpdateAlarmSettingWindowLocation(tempScale);
                UpdateDialogBlockWindowLocation(tempScale);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        #region Mascot Event

        /// <summary>
        /// Any mouse button first gives focus and queues the level-3 Alarm animation; the left
        /// button then drags and the right button opens the menu.
        /// </summary>
        private void Mascot_TX_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.Focus();

                dataContext.AnimationHandler_Character.SetNextAnimation(AppInfo.AnimationLevel_3, AnimationTag_Action.Alarm);

                if (e.ChangedButton == MouseButton.Left)
                {
                    // The position is recorded before dragging so Window_MouseUp can tell whether
                    // this press moved the window.
                    PositionBeforeMoved = new Point(this.Left, this.Top);
                    if (dataContext.isWalkAround && dataContext.AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround)
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "Stop walk around");
                        dataContext.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
                    }

                    // DragMove returns only when the button is released, so isHold is true for
                    // exactly the length of the drag.
                    isHold = true;
                    DragMove();
                    isHold = false;
                    Point newPoint = new Point(this.Left, this.Top);
                    // The screen and DPI are refreshed only after a real move, since the window
                    // may now be on another monitor.
                    if (PositionBeforeMoved != newPoint)
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "Window moved from : {0} to {1}", PositionBeforeMoved, newPoint);
                        this.UpdateCurrentScreen();
                    }
                }
                else if (e.ChangedButton == MouseButton.Right)
                {
                    // The menu opens only when no double click or simple-mode info toggle is in
                    // progress and no delayed click task is pending, so it does not overlap those
                    // actions.
                    if(!dataContext.isMouseDoubleClicking && !dataContext.isProcessing_SimpleMode_Info
                        && (lastMouseUpTask == null || lastMouseUpTask.IsCompleted))
                    {
                        if (RightClickMenu == null)
                        {
                            RightClickMenu = (ContextMenu)this.FindResource("NotifyIconMenu");
                        }

                        // The Find item is removed before opening from the mascot itself, which is
                        // already on screen.
                        NotifyIconHelper.RemoveContextMenuItem(RightClickMenu, "FindTX");

                        RightClickMenu.IsOpen = true;
                    }
                    else
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "isMouseDoubleClicking : {0}, isProcessing_SimpleMode_Info : {1}, lastMouseUpTask status : {2}",
                            dataContext.isMouseDoubleClicking, dataContext.isProcessing_SimpleMode_Info, lastMouseUpTask == null ? "null" : lastMouseUpTask.Status.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Layer_Character_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Marked handled so the double click does not also reach other handlers along its
                // route.
                e.Handled = true;
                if (e.ChangedButton == MouseButton.Left)
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "Double Click Left");
                    // Left double-click toggles simple mode: a minimized mascot leaves it and a
                    // full one enters it.
                    if (dataContext.isMinimized)
                    {
                        dataContext.SimpleModeOnOff(false, true, true);
                    }
                    else
                    {
                        dataContext.SimpleModeOnOff(true, true, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Character_DataTemplate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Records where inside the character grid the press landed, for the click
                // interaction on release.
                LeftClickPosition = e.GetPosition(sender as Grid);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Character_DataTemplate_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (LeftClickPosition == new Point(0, 0))
                {
                    //collide with other asset elements.
                    LeftClickPosition = e.GetPosition(sender as Grid);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// A left release counts as a click only when the window did not move since the press;
        /// after a drag only a trace is logged.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    if (PositionBeforeMoved == new Point(this.Left, this.Top))
                    {
                        if (dataContext.isMinimized)
                        {
                            // In simple mode the click waits the system double-click time,
                            // commonly 500 ms, and acts only if no double click or info toggle
                            // started meanwhile, so a double click does not also toggle the info.
                            if(!dataContext.isProcessing_SimpleMode_Info && !dataContext.isMouseDoubleClicking)
                            {
                                // The new task replaces the old reference; Mascot_TX_MouseDown
                                // checks it to hold the menu back while this wait is running.
                                lastMouseUpTask = null;
                                lastMouseUpTask = Task.Run(async () =>
                                {
                                    await Task.Delay((int)WinApiHelper.GetDoubleClickTime());

                                    if (!dataContext.isProcessing_SimpleMode_Info && !dataContext.isMouseDoubleClicking)
                                    {
                                        bool isSetSystemInfo_MinDefault = false;
                                        // The text is read on the UI thread, and awaiting the
                                        // dispatcher operation makes the flag set before the
                                        // toggle call reads it.
                                        await this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                        {
                                            if (string.IsNullOrWhiteSpace(this.SystemInfo_Min_Text.Text))
                                            {
                                                isSetSystemInfo_MinDefault = true;
                                            }
                                        }));

                                        // An empty minimized text asks for the default info to be
                                        // set; the last argument passes the inverse of the current
                                        // show flag.
                                        await dataContext.PreSimpleModeCPUUsageOnOff(isSetSystemInfo_MinDefault, true, !dataContext.isShowMinimizedSystemInfo);
                                    }
                                });
                            }
                        }
                        else
                        {
                            dataContext.Layer_Character_MouseLeftInteractive(LeftClickPosition);
                        }
                    }
                    else
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "Position moved. Point : {0}", PositionBeforeMoved);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void AlarmIconGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                AlarmSettingWindow_OnOff();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
        }

        #endregion Mascot Event

        /// <summary>
        /// Brings the mascot to the mouse: the window is centered horizontally on the pointer with
        /// its bottom edge at the pointer, then simple mode is left and a hidden window is shown.
        /// </summary>
        private void FindMascot()
        {
            try
            {
                MainWindowViewModel.MainWindowViewModelHelper.WriteWindowInfo(false);

                SetAppToForeground();

                var mousePosition = System.Windows.Forms.Control.MousePosition;
                var tempDpiScaleX = MainWindowViewModel.currentScreen.mDpiScale.DpiScaleX;
                var tempDpiScaleY = MainWindowViewModel.currentScreen.mDpiScale.DpiScaleY;

                // The pointer position is in pixels and is divided by the DPI scale to get window
                // units: X 1500 at scale 1.5 is 1000, and with a width of 200 Left becomes 900.
                this.Left = (mousePosition.X / tempDpiScaleX) - (dataContext.Windows_Width / 2);
                this.Top = (mousePosition.Y / tempDpiScaleY) - dataContext.Windows_Height;
                UpdateCurrentScreen();
                if(dataContext.isMinimized)
                {
                    dataContext.SimpleModeOnOff(false, true, false);
                }

                if (!this.IsVisible)
                {
                    // SetWindowMinimize shows the window when it is not visible, so here it works
                    // as a show.
                    SetWindowMinimize();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }

        }

        public void SetAppToForeground()
        {
            try
            {
                // Only when the config does not ask for topmost: the window is shown and
                // activated, and each pair below sets a value and restores it, so both properties
                // end as false.
                if (!dataContext.appConfig.isTopMost)
                {
                    this.Show();
                    this.Activate();
                    this.ShowInTaskbar = true;
                    this.ShowInTaskbar = false;
                    dataContext.isTopmost = true;
                    dataContext.isTopmost = false;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Draws the CPU percentage on the minimized mascot when simple mode shows system info;
        /// other info types and non-double values change nothing.
        /// </summary>
        public void UpdateSystemInfo_Min(object sender, SystemInfoHandler.SystemInfoNotifyEventArgs e)
        {
            try
            {
                if (dataContext.isMinimized && dataContext.isShowMinimizedSystemInfo)
                {
                    var infoType = e.InfoType;
                    switch (infoType)
                    {
                        case SystemInfoHelper.SystemInfoType.CPU:
                            if (e.Value.GetType() == typeof(double))
                            {
                                // The event can arrive off the UI thread, so the text block is
                                // rebuilt on the application dispatcher.
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                {
                                    SystemInfo_Min_Text.Text = "";

                                    double firstFontSize = 20.3;
                                    double secondFontSize = 9;

                                    // From 100 upward the smaller fonts and centered alignment are
                                    // used so three digits fit.
                                    if((double)e.Value >= 100)
                                    {
                                        firstFontSize = 19;
                                        secondFontSize = 8.5;
                                        SystemInfo_Min_Viewbox.VerticalAlignment = VerticalAlignment.Center;
                                    }
                                    else
                                    {
                                        SystemInfo_Min_Viewbox.VerticalAlignment = VerticalAlignment.Top;
                                    }

                                    // The value is formatted with no decimals, followed by a
                                    // smaller percent sign: 42.7 becomes 43 and %.
                                    SystemInfo_Min_Text.Inlines.Add(new Run { Text = ((double)e.Value).ToString("F0"), FontSize = firstFontSize });
                                    SystemInfo_Min_Text.Inlines.Add(new Run { Text = "%", FontSize = secondFontSize });
                                }));
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Starting sets the walk-around posture and interval and begins moving inside the screen;
        /// stopping reverses these and clears an animation that is still a walk-around action.
        /// </summary>
        public void SetWalkAroundOnOff(bool isStartWalk)
        {
            try
            {
                if (isStartWalk)
                {
                    dataContext.AnimationHandler_Character.AnimationLibraryHandler.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.WalkAround);
                    dataContext.randomAnimationHelper.UpdateChangeAnimationInterval(dataContext.randomAnimationHelper.changeAnimationInterval_WalkAround);

                    dataContext.moveHelper.StartMove(WindowHelper.WindowPosition.Inside, MoveHelper.MoveType.WalkAround);
                }
                else
                {
                    // Movement stops before the posture changes back to standing.
                    dataContext.moveHelper.StopMove();
                    dataContext.AnimationHandler_Character.AnimationLibraryHandler.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
                    dataContext.randomAnimationHelper.UpdateChangeAnimationInterval(dataContext.randomAnimationHelper.changeAnimationInterval_Default);

                    var currentAction = dataContext.AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                    if (dataContext.moveHelper.WalkAroundList.Contains(currentAction))
                    {
                        // A walk-around frame left running after the stop is replaced by a level-0
                        // none animation.
                        dataContext.AnimationHandler_Character.SetNextAnimation(0, AnimationTag_Action.none);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        public void ManualUpdateStart()
        {
            try
            {
                // A second request while an update is running is only logged; otherwise the update
                // runs on a thread-pool thread with the four callbacks below.
                if (Update.IsUpdating())
                {
                    Logger.WriteLog(LogType.INFO_LOG, "Is Updating Now");
                }
                else
                {
                    Task.Run(() => Update.UpdatePackages(0, AvailableUpdatePackages, DownloadProgressChanged, BeforePackageUpdating, AfterPackageUpdating));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void AvailableUpdatePackages(List<Package> packages)
        {
            try
            {
                Logger.WriteLog(LogType.INFO_LOG, "Available Update Packages: [{0}]", string.Join(", ", packages));

                // No packages means up to date, reported in a dialog on the UI thread; otherwise a
                // balloon tip shows for 3000 ms.
                if (packages.Count == 0)
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        MessageBox.Show(this, FindResource("String_ManualUpdate_UpToDate").ToString(), FindResource("String_ManualUpdate_DialogTitle").ToString());
                    }));
                    
                }
                else
                {
                    string title = FindResource("String_ManualUpdate_ToastTitle").ToString();
                    string message = FindResource("String_ManualUpdate_ToastMessage").ToString();
                    int timeout = 3000;
                    ToolTipIcon icon = ToolTipIcon.None; // Set to None because no icon needed
                    myNotifyIconHelper.nIcon.ShowBalloonTip(timeout, title, message, icon);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Logs every tenth percent (30 is logged, 35 is not) and shows the progress in the tray
        /// tooltip until 100, when the app name is restored.
        /// </summary>
        private void DownloadProgressChanged(uint progress)
        {
            try
            {
                if (progress % 10 == 0)
                {
                    Logger.WriteLog(LogType.INFO_LOG, "Download Progress Changed: {0}%", progress);
                }

                if (progress == 100)
                {
                    myNotifyIconHelper.nIcon.Text = FindResource("String_Appname").ToString(); //Recover notifyIcon tooltip
                }
                else
                {
                    myNotifyIconHelper.nIcon.Text = string.Format("{0}{1}%", FindResource("String_ManualUpdate_Updating").ToString(), progress); //Update notifyIcon tooltip
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void BeforePackageUpdating()
        {
            Logger.WriteLog(LogType.INFO_LOG, "Ready To Invoke Update Packages");
        }

        /// <summary>
        /// Only a failed update shows a dialog, created and owned on the UI thread; success is
        /// logged only.
        /// </summary>
        private void AfterPackageUpdating(bool result)
        {
            try
            {
                Logger.WriteLog(LogType.INFO_LOG, "Invoke Update Packages Result: {0}", result);

                if (!result)
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        var dialog = new UpdateFailDialog();
                        dialog.Owner = this;
                        dialog.Show();
                    }));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.DEBUG_LOG, "Error : {0}", ex.ToString());
            }
        }
    }
}
