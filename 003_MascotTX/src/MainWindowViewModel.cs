using AlarmClock_Chime;
using FanSpeed;
using PowerNotifyLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Mascot_TX
{
    /// <summary>
    /// DataContext of MainWindow (created by MainWindow.xaml inside InitializeComponent, before the
    /// window handle exists). Holds the window state the view binds, the animation handlers and
    /// helpers, and wires the helper and system events to the mascot's animations.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        #region Static

        /// <summary>
        /// The one live instance, set in the constructor.
        /// </summary>
        public static MainWindowViewModel MainWindowViewModelHelper;

        /// <summary>
        /// Screen the mascot is on. Starts at the primary screen with scale 1, because the helpers
        /// divide by the DPI scale before MainWindow.UpdateCurrentScreen first runs.
        /// </summary>
        public static ScreenInfo currentScreen = new ScreenInfo { screen = System.Windows.Forms.Screen.PrimaryScreen, mDpiScale = new DpiScale(1, 1) };

        /// <summary>
        /// A screen and its DPI scale.
        /// </summary>
        public class ScreenInfo
        {
            public System.Windows.Forms.Screen screen;
            public DpiScale mDpiScale;
        }

        /// <summary>
        /// Settings saved to Config.json by JsonHelper. Field defaults are the values used when no
        /// file exists.
        /// </summary>
        public class AppConfig
        {
            public double appScale = AppInfo.DefaultScale;
            public double windowLeft = AppInfo.DefaultLocation_Left;
            public double windowTop = AppInfo.DefaultLocation_Top;
            public bool isTopMost = true;
            public bool isMute = false;
            public bool isSimpleMode = false;
            public bool isWalkAroundMode = false;
            public bool isShowSystemInfoWindow = true;
            /// <summary>
            /// DateTime.MinValue means no alarm is set.
            /// </summary>
            public DateTime OneTimeAlarm = DateTime.MinValue;
            public DpiScale mDpiScale = new DpiScale(1, 1);
            public List<SystemInfoHelper.SystemInfowindowData> SystemInfowindowList = new List<SystemInfoHelper.SystemInfowindowData>();

            /// <summary>
            /// Shallow copy; only the position fields are changed on the copy.
            /// </summary>
            public object Clone()
            {
                return MemberwiseClone();
            }
        }

        #endregion

        #region Objects

        public AnimationHelper AnimationLibraryHandler { get; }
        public AnimationHandler_Main AnimationHandler_Character { get; }
        public AnimationHandler_Main AnimationHandler_Background { get; }
        public MoveHelper moveHelper;
        public RandomAnimationHelper randomAnimationHelper;
        public SecretKeyHelper secretKeyHelper;
        public AlarmNotify alarmNotify;
        /// <summary>
        /// Null when the fan speed cannot be read (FanSpeedNotify.Init failed).
        /// </summary>
        public FanSpeedNotify fanSpeedNotify;
        /// <summary>
        /// Ticks at each full hour for the OClock animation.
        /// </summary>
        private DispatcherTimer oClockTimer;
        /// <summary>
        /// Created by MainWindow (possibly on a pool thread), so it may still be null.
        /// </summary>
        public SystemInfoHandler systemInfoHandler;
        /// <summary>
        /// Speech bubble; created lazily by the animation handler, closed and cleared by MainWindow.
        /// </summary>
        public DialogBlockWindow dialogBlockWindow;
        public AlarmSettingWindow alarmSettingWindow;
        public AppSettingWindow appSettingWindow;
        private PlayWindow playWindow;

        #endregion

        #region State

        private double _Windows_Left = AppInfo.DefaultLocation_Left;
        /// <summary>
        /// Bound TwoWay to Window.Left; mirrored into appConfig.windowLeft for SaveAppConfig.
        /// </summary>
        public double Windows_Left
        {
            get { return _Windows_Left; }
            set { SetProperty(ref _Windows_Left, value); appConfig.windowLeft = value; }
        }

        private double _Windows_Top = AppInfo.DefaultLocation_Top;
        public double Windows_Top
        {
            get { return _Windows_Top; }
            set { SetProperty(ref _Windows_Top, value); appConfig.windowTop = value; }
        }

        private double _Windows_Width = AppInfo.DefaultWidth * AppInfo.DefaultScale;
        public double Windows_Width { get { return _Windows_Width; } set { SetProperty(ref _Windows_Width, value); } }

        private double _Windows_Height = AppInfo.DefaultHeight * AppInfo.DefaultScale;
        public double Windows_Height { get { return _Windows_Height; } set { SetProperty(ref _Windows_Height, value); } }

        private double _Scale = AppInfo.DefaultScale;
        /// <summary>
        /// Displayed scale. Equals appConfig.appScale except in simple mode, where MinimizeUI clamps
        /// it.
        /// </summary>
        public double Scale { get { return _Scale; } set { SetProperty(ref _Scale, value); } }

        private double _Scale_Alarm = 0.5;
        public double Scale_Alarm { get { return _Scale_Alarm; } set { SetProperty(ref _Scale_Alarm, value); } }

        private bool _isSetAlarm;
        public bool isSetAlarm { get { return _isSetAlarm; } set { SetProperty(ref _isSetAlarm, value); } }

        private TimeSpan _AlarmTime;
        public TimeSpan AlarmTime { get { return _AlarmTime; } set { SetProperty(ref _AlarmTime, value); } }

        private bool _isTopmost = true;
        public bool isTopmost { get { return _isTopmost; } set { SetProperty(ref _isTopmost, value); } }

        private bool _isMinimized;
        /// <summary>
        /// Simple mode is on (set by SimpleModeOnOff, and by LoadAppConfig before the mode is
        /// applied).
        /// </summary>
        public bool isMinimized { get { return _isMinimized; } set { SetProperty(ref _isMinimized, value); } }

        private bool _isHide;
        public bool isHide { get { return _isHide; } set { SetProperty(ref _isHide, value); } }

        private bool _isWalkAround;
        public bool isWalkAround
        {
            get { return _isWalkAround; }
            set { SetProperty(ref _isWalkAround, value); appConfig.isWalkAroundMode = value; }
        }

        private bool _isWalkAway;
        public bool isWalkAway { get { return _isWalkAway; } set { SetProperty(ref _isWalkAway, value); } }

        private bool _isWindowsStartUp;
        public bool isWindowsStartUp { get { return _isWindowsStartUp; } set { SetProperty(ref _isWindowsStartUp, value); } }

        private bool _isMute;
        /// <summary>
        /// App sound off; muting also stops the sound that is playing.
        /// </summary>
        public bool isMute
        {
            get { return _isMute; }
            set
            {
                SetProperty(ref _isMute, value);
                appConfig.isMute = value;
                if (value && AnimationHandler_Character != null && AnimationHandler_Character.AnimationSound != null)
                {
                    AnimationHandler_Character.AnimationSound.Stop();
                }
            }
        }

        private bool _isShowSystemStatus = true;
        public bool isShowSystemStatus
        {
            get { return _isShowSystemStatus; }
            set { SetProperty(ref _isShowSystemStatus, value); appConfig.isShowSystemInfoWindow = value; }
        }

        private bool _isShowMinimizedSystemInfo;
        /// <summary>
        /// CPU usage overlay shown in simple mode.
        /// </summary>
        public bool isShowMinimizedSystemInfo { get { return _isShowMinimizedSystemInfo; } set { SetProperty(ref _isShowMinimizedSystemInfo, value); } }

        /// <summary>
        /// True while PreSimpleModeCPUUsageOnOff runs.
        /// </summary>
        public bool isProcessing_SimpleMode_Info { get; set; }

        /// <summary>
        /// True from a double-click on the mascot until its simple-mode transition has ended, and
        /// for at least one double-click time, so a pending single-click action is dropped.
        /// </summary>
        public bool isMouseDoubleClicking { get; set; }

        /// <summary>
        /// Set when the display goes off: whether simple mode was on before it was forced on. Null
        /// while the display is on.
        /// </summary>
        public bool? isSimpleModeBeforeDisplayOff { get; set; }

        /// <summary>
        /// Whether closing plays the disappear animation; off while the display is off.
        /// </summary>
        public bool isPlayCloseAnimation { get; set; } = true;

        /// <summary>
        /// When true, closing starts a new instance. Nothing in the app sets it yet.
        /// </summary>
        public bool isRestartMascot { get; set; }

        public bool isDebugMode => RegistryHelper.isDebugMode;

        /// <summary>
        /// System mute state saved before the alarm unmuted; AnimationHandler_Main restores it.
        /// </summary>
        public bool? MuteOriginalStatus { get; set; }

        /// <summary>
        /// Unscaled size of the normal mascot, recorded when simple mode is entered.
        /// </summary>
        public Size originalSize { get; set; } = new Size(AppInfo.DefaultWidth, AppInfo.DefaultHeight);

        public AppConfig appConfig { get; set; } = new AppConfig();

        private string _Version = "Version : " + Assembly.GetExecutingAssembly().GetName().Version;
        public string Version { get { return _Version; } set { SetProperty(ref _Version, value); } }

        /// <summary>
        /// Font of the speech bubble.
        /// </summary>
        public string FontFamily { get; set; } = AppInfo.DefaultFontFamily;

        private System.Windows.Media.BitmapScalingMode _BitmapScalingMode_Layer = System.Windows.Media.BitmapScalingMode.LowQuality;
        public System.Windows.Media.BitmapScalingMode BitmapScalingMode_Layer { get { return _BitmapScalingMode_Layer; } set { SetProperty(ref _BitmapScalingMode_Layer, value); } }

        #endregion

        #region Private state

        /// <summary>
        /// Repeat count that keeps an animation playing until it is replaced (as Parameter's key
        /// walking does).
        /// </summary>
        private const int RepeatCount_Hold = 100000;

        /// <summary>
        /// Longest wait for an awaited animation (close, simple-mode transitions).
        /// </summary>
        private const int AnimationWaitTimeout = 5000;

        /// <summary>
        /// Simple mode as applied (isMinimized can be set by LoadAppConfig before it is applied).
        /// </summary>
        private bool isSimpleModeApplied;
        private bool isFanSpeedHot;
        private bool isHiddenByFullScreen;
        private Key moveKey = Key.None;
        private int secretKeyCount;
        private int secretKeyCountMax;

        #endregion

        public MainWindowViewModel()
        {
            MainWindowViewModelHelper = this;
            try
            {
                // AnimationHelper is created before RandomAnimationHelper, because its constructor
                // starts the posture timer when that helper already exists.
                AnimationLibraryHandler = new AnimationHelper(this);
                AnimationLibraryHandler.Init_Animation(AppInfo.BaseDir);
                AnimationHandler_Character = new AnimationHandler_Main(AnimationLayer.Character, AnimationLibraryHandler);
                AnimationHandler_Background = new AnimationHandler_Main(AnimationLayer.Background, AnimationLibraryHandler);
                randomAnimationHelper = new RandomAnimationHelper();
                moveHelper = new MoveHelper(this);
                secretKeyHelper = new SecretKeyHelper();
                alarmNotify = new AlarmNotify();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        #region Start / Close

        /// <summary>
        /// Runtime start-up, from MainWindow.Window_Loaded before the config is loaded: starts and
        /// subscribes the helpers and plays the entrance animation.
        /// </summary>
        public void Start()
        {
            try
            {
                Parameter.Parameter_Init();
                RegistryHelper.MonitorLogLevel();
                isWindowsStartUp = RegistryHelper.GetWindowsStartUp();

                secretKeyHelper.EventParameter_DllChanged += SecretKeyHelper_EventParameter_DllChanged;
                randomAnimationHelper.RandomAnimationChanged += RandomAnimationHelper_RandomAnimationChanged;
                randomAnimationHelper.ChangeAnimationTypeChanged += RandomAnimationHelper_ChangeAnimationTypeChanged;
                randomAnimationHelper.Start();
                alarmNotify.AlarmTimeReached += AlarmNotify_AlarmTimeReached;
                oClockTimer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeToFullHour(DateTime.Now) };
                oClockTimer.Tick += OClockTimer_Tick;
                oClockTimer.Start();

                // The notifier is kept only when the fan can be read; otherwise its log is closed.
                FanSpeedNotify fanSpeed = new FanSpeedNotify();
                if (fanSpeed.Init())
                {
                    fanSpeedNotify = fanSpeed;
                    fanSpeedNotify.FanSpeedChanged += FanSpeedNotify_FanSpeedChanged;
                    fanSpeedNotify.Start();
                }
                else
                {
                    fanSpeed.Uninitialize();
                }

                AnimationHandler_Character.UpdateAnimationImmediately(Parameter.EventAnimation_Start, false);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Stops the timers and helpers on closing. The character handler keeps working, because
        /// the close animation plays afterwards.
        /// </summary>
        public void Uninitialize()
        {
            try
            {
                randomAnimationHelper.RandomAnimationTimer.Stop();
                randomAnimationHelper.ChangeAnimationTypeTimer.Stop();
                moveHelper.StopMove();
                secretKeyHelper.mySecretTimer.Stop();
                alarmNotify.Stop();
                oClockTimer?.Stop();
                if (fanSpeedNotify != null)
                {
                    fanSpeedNotify.FanSpeedChanged -= FanSpeedNotify_FanSpeedChanged;
                    fanSpeedNotify.Dipose();
                    fanSpeedNotify.Uninitialize();
                }
                systemInfoHandler?.Uninitialize();
                RegistryHelper.Dipose();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Plays the disappear animation and completes when it ends, or after AnimationWaitTimeout
        /// at the latest. Nothing is played while the mascot is hidden.
        /// </summary>
        public async Task Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (MainWindow.tempWindow != null && MainWindow.tempWindow.IsVisible)
                {
                    await WaitAnimation(AnimationHandler_Character.PlayOnce(Parameter.EventAnimation_End, System.Drawing.Size.Empty));
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        #endregion

        #region Window

        /// <summary>
        /// Applies appConfig.isTopMost again. When it is on, Topmost is switched off and on so the
        /// window goes back to the front of the topmost windows.
        /// </summary>
        public void UpdateAppTopmost()
        {
            try
            {
                // Read first: the Topmost menu item, bound to isTopmost, writes appConfig.isTopMost
                // back when the flip below unchecks it.
                bool isTopMost = appConfig.isTopMost;
                if (isTopMost)
                {
                    isTopmost = false;
                }
                isTopmost = isTopMost;
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Slider form: sets the scale and keeps the bottom centre of the mascot in place.
        /// </summary>
        public void UpdateWindowMaxSize(double scale)
        {
            UpdateWindowMaxSize(scale, true, true);
        }

        /// <summary>
        /// Sizes the window to the playing animation's MaxSize times Scale. A scale of 0 keeps
        /// Scale. When the size changes, isKeepCenter_X keeps the horizontal centre and
        /// isKeepBottom_Y the bottom edge; in simple mode the centre is always kept.
        /// </summary>
        public void UpdateWindowMaxSize(double scale, bool isKeepCenter_X, bool isKeepBottom_Y)
        {
            try
            {
                if (scale != 0)
                {
                    Scale = scale;
                }
                AnimationParameter parameter = AnimationHandler_Character.AnimationFrameList.Animation_Parameter;
                double width = (parameter.MaxSize_W > 0 ? parameter.MaxSize_W : AppInfo.DefaultWidth) * Scale;
                double height = (parameter.MaxSize_H > 0 ? parameter.MaxSize_H : AppInfo.DefaultHeight) * Scale;
                double diffWidth = Windows_Width - width;
                double diffHeight = Windows_Height - height;
                if (diffWidth == 0 && diffHeight == 0)
                {
                    return;
                }
                Windows_Width = width;
                Windows_Height = height;
                if (isMinimized)
                {
                    Windows_Left += diffWidth / 2;
                    Windows_Top += diffHeight / 2;
                }
                else
                {
                    if (isKeepCenter_X)
                    {
                        Windows_Left += diffWidth / 2;
                    }
                    if (isKeepBottom_Y)
                    {
                        Windows_Top += diffHeight;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Lays out the simple-mode window: the user's scale clamped to the simple-mode range.
        /// </summary>
        public void MinimizeUI()
        {
            try
            {
                UpdateWindowMaxSize(MathExtension.Clamp(appConfig.appScale, AppInfo.SimpleModeDefaul_MinScale, AppInfo.SimpleModeDefaul_MaxScale), false, false);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Logs the window geometry and state (before FindMascot moves the window); with
        /// isSaveConfig the config is saved as well.
        /// </summary>
        public void WriteWindowInfo(bool isSaveConfig)
        {
            try
            {
                Logger.WriteLog(LogType.INFO_LOG, "Left : {0}, Top : {1}, Width : {2}, Height : {3}, Scale : {4}, Screen : {5}, Dpi : {6}, Visible : {7}, Topmost : {8}, Minimized : {9}",
                    Windows_Left, Windows_Top, Windows_Width, Windows_Height, Scale, currentScreen.screen.DeviceName, currentScreen.mDpiScale.DpiScaleX,
                    MainWindow.tempWindow.IsVisible, isTopmost, isMinimized);
                if (isSaveConfig)
                {
                    JsonHelper.SaveAppConfig(isMinimized);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// A full-screen app hides the status windows on its monitor, and the mascot when it is on
        /// that monitor; the mascot comes back when full screen ends.
        /// </summary>
        public void FullScreenChangedNotifyEvent(object sender, FullScreenChangedEventArgs e)
        {
            RunOnUI(() =>
            {
                systemInfoHandler?.FullWindowHandle(e.hMonitor, e.isFullScreen, appConfig);
                FullScreenHelper.SubWindowHandler(e.isFullScreen);
                Window window = MainWindow.tempWindow;
                if (e.isFullScreen)
                {
                    if (window.IsVisible && DpiHelper.GethmonitorFromWindow(window, currentScreen.mDpiScale).Contains(e.hMonitor))
                    {
                        isHiddenByFullScreen = true;
                        window.Hide();
                    }
                }
                else if (isHiddenByFullScreen)
                {
                    isHiddenByFullScreen = false;
                    if (!isHide)
                    {
                        window.Show();
                    }
                }
            });
        }

        #endregion

        #region Simple mode

        /// <summary>
        /// Sets simple mode to isOn (a target state: calling it with the current state re-applies
        /// the layout). isPlayAnimation plays the transition; isUserAction (double-click, menu)
        /// saves the choice in appConfig.isSimpleMode.
        /// </summary>
        public async void SimpleModeOnOff(bool isOn, bool isPlayAnimation, bool isUserAction)
        {
            bool isDoubleClick = isUserAction && isPlayAnimation;
            try
            {
                if (isDoubleClick)
                {
                    isMouseDoubleClicking = true;
                }
                Task transition = Task.CompletedTask;

                if (isOn && !SupportedModeHelper.isSupport_SimpleMode)
                {
                    Logger.WriteLog(LogType.INFO_LOG, "Simple mode is not supported");
                    isMinimized = false;
                    isOn = false;
                }
                else if (isOn == isSimpleModeApplied)
                {
                    isMinimized = isOn;
                    if (isOn)
                    {
                        MinimizeUI();
                    }
                }
                else if (isOn)
                {
                    originalSize = new Size(Windows_Width / Scale, Windows_Height / Scale);
                    isSimpleModeApplied = true;
                    // Set first, so every size change below keeps the window centred.
                    isMinimized = true;
                    moveHelper.StopMove();
                    if (AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround)
                    {
                        AnimationLibraryHandler.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
                    }
                    ClearCharacterQueue();
                    if (isPlayAnimation)
                    {
                        AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character, SimpleModeIcon());
                        transition = AnimationHandler_Character.PlayOnce(SimpleModeAnimation(AnimationTag_Action.Minimized, Parameter.AnimationLevel_SimpleMode, 0), System.Drawing.Size.Empty);
                    }
                    else
                    {
                        AnimationHandler_Character.UpdateAnimationImmediately(SimpleModeIcon(), true);
                    }
                    MinimizeUI();
                }
                else
                {
                    isSimpleModeApplied = false;
                    if (isShowMinimizedSystemInfo)
                    {
                        isShowMinimizedSystemInfo = false;
                        if (systemInfoHandler != null)
                        {
                            systemInfoHandler.isSendNotify = false;
                        }
                    }
                    ClearCharacterQueue();
                    if (isPlayAnimation)
                    {
                        AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character, SimpleModeAnimation(AnimationTag_Action.Minimized_Revert, Parameter.AnimationLevel_SimpleMode, 0));
                        transition = AnimationHandler_Character.PlayOnce(SimpleModeAnimation(AnimationTag_Action.Minimized_Simple_Revert, Parameter.AnimationLevel_SimpleMode, 0), System.Drawing.Size.Empty);
                    }
                    else
                    {
                        AnimationHandler_Character.SetNextAnimation(0, AnimationTag_Action.none, true);
                    }
                    // Still minimized here, so the window keeps its centre while it grows back.
                    UpdateWindowMaxSize(appConfig.appScale, false, false);
                    isMinimized = false;
                }

                if (isUserAction)
                {
                    appConfig.isSimpleMode = isOn;
                }

                await Task.WhenAll(WaitAnimation(transition), Task.Delay(isDoubleClick ? (int)WinApiHelper.GetDoubleClickTime() : 0));
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            if (isDoubleClick)
            {
                isMouseDoubleClicking = false;
            }
        }

        /// <summary>
        /// Turns the CPU usage overlay of simple mode on or off (called on a pool thread).
        /// isSetDefault shows a value at once instead of the empty text; isPlayAnimation plays the
        /// Simple_Info transition when it is supported.
        /// </summary>
        public async Task PreSimpleModeCPUUsageOnOff(bool isSetDefault, bool isPlayAnimation, bool isOn)
        {
            if (isProcessing_SimpleMode_Info)
            {
                return;
            }
            isProcessing_SimpleMode_Info = true;
            try
            {
                await await Application.Current.Dispatcher.InvokeAsync(async () =>
                {
                    if (isOn && !isMinimized)
                    {
                        return;
                    }
                    if (systemInfoHandler == null)
                    {
                        systemInfoHandler = new SystemInfoHandler(MainWindow.tempWindow);
                    }
                    // The handler raises this event without a null check.
                    if (systemInfoHandler.SystemInfoNotifyEventHandler == null)
                    {
                        systemInfoHandler.SystemInfoNotifyEventHandler += MainWindow.tempMainWindow.UpdateSystemInfo_Min;
                    }
                    if (!isOn)
                    {
                        isShowMinimizedSystemInfo = false;
                        systemInfoHandler.isSendNotify = false;
                    }
                    if (isPlayAnimation && SupportedModeHelper.isSupport_SimpleMode_Info)
                    {
                        AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character, SimpleModeIcon());
                        AnimationTag_Action action = isOn ? AnimationTag_Action.Simple_Info : AnimationTag_Action.Simple_Info_Revert;
                        await WaitAnimation(AnimationHandler_Character.PlayOnce(SimpleModeAnimation(action, Parameter.AnimationLevel_SimpleMode_Info, 0), System.Drawing.Size.Empty));
                    }
                    if (isOn && isMinimized)
                    {
                        isShowMinimizedSystemInfo = true;
                        systemInfoHandler.isSendNotify = true;
                        if (isSetDefault)
                        {
                            MainWindow.tempMainWindow.UpdateSystemInfo_Min(null, new SystemInfoHandler.SystemInfoNotifyEventArgs() { InfoType = SystemInfoHelper.SystemInfoType.CPU, Value = 0.0 });
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            finally
            {
                isProcessing_SimpleMode_Info = false;
            }
        }

        /// <summary>
        /// The simple-mode icon, held until replaced. TimeOut 0 keeps it valid in the queue.
        /// </summary>
        private static EventParameter SimpleModeIcon()
        {
            return SimpleModeAnimation(AnimationTag_Action.Minimized_Simple, Parameter.AnimationLevel_SimpleMode, RepeatCount_Hold);
        }

        private static EventParameter SimpleModeAnimation(AnimationTag_Action action, int level, int repeatCount)
        {
            return new EventParameter()
            {
                AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, action, 0),
                Level = level,
                Repeat_Count = repeatCount,
                TimeOut = 0
            };
        }

        private void ClearCharacterQueue()
        {
            List<Animation_CombinedData> queue;
            if (AnimationLibraryHandler.AnimationQueue.TryGetValue(AnimationLayer.Character.ToString(), out queue))
            {
                queue.Clear();
            }
        }

        #endregion

        #region Animation

        /// <summary>
        /// Changes the posture. Leaving WalkAround stops the walk and shows the new posture at
        /// once if a normal animation is playing; entering it starts walking around.
        /// </summary>
        public void ChangeCurrentAnimationType(AnimationTag_CurrentPosture newAnimationType)
        {
            try
            {
                AnimationTag_CurrentPosture oldAnimationType = AnimationLibraryHandler.CurrentAnimationType;
                AnimationLibraryHandler.ChangeCurrentAnimationType(newAnimationType);
                if (oldAnimationType == newAnimationType || AnimationLibraryHandler.CurrentAnimationType != newAnimationType)
                {
                    return;
                }

                if (newAnimationType == AnimationTag_CurrentPosture.WalkAround)
                {
                    moveHelper.StartMove(WindowHelper.WindowPosition.Inside, MoveHelper.MoveType.WalkAround);
                }
                else
                {
                    if (oldAnimationType == AnimationTag_CurrentPosture.WalkAround)
                    {
                        moveHelper.StopMove();
                    }
                    // An event animation is left to finish; the new posture follows it.
                    AnimationTag_Action action = AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                    if (action == AnimationTag_Action.Stand || action == AnimationTag_Action.Sit || moveHelper.WalkAroundList.Contains(action))
                    {
                        AnimationHandler_Character.SetNextAnimation(0, action);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Left click on the character: the reaction InteractiveHelper picks for the posture. The
        /// head is the top third of the mascot (as in MainWindow's walk-around bands).
        /// </summary>
        public void Layer_Character_MouseLeftInteractive(Point position)
        {
            try
            {
                DialogContentItem item = InteractiveHelper.MouseLeftInteractive_GetAnimation(AnimationLayer.Character, AnimationLibraryHandler.CurrentAnimationType, Windows_Height / 3, position);
                if (item != null)
                {
                    AnimationHandler_Character.UpdateAnimationImmediately(item, false);
                }
                MainWindow.tempMainWindow.LeftClickPosition = new Point(0, 0);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// True when animations can be seen: not in simple mode and the window is shown.
        /// </summary>
        private bool isMascotShown
        {
            get { return !isMinimized && MainWindow.tempWindow != null && MainWindow.tempWindow.IsVisible; }
        }

        /// <summary>
        /// Plays an event animation (a DialogContentItem of Parameter, so its expiry is counted
        /// from now). Skipped in simple mode and while hidden, where the bubble would stand alone.
        /// </summary>
        private void PlayEventAnimation(DialogContentItem item)
        {
            if (isMascotShown)
            {
                AnimationHandler_Character.UpdateAnimationImmediately(item, false);
            }
            else
            {
                Logger.WriteLog(LogType.TRACE_LOG, "Skip the animation : {0}", item.Action);
            }
        }

        /// <summary>
        /// Random animation tick: plays a weighted pick from the current posture's list.
        /// </summary>
        private void RandomAnimationHelper_RandomAnimationChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (!isMascotShown || MainWindow.isHold)
                {
                    return;
                }
                List<DialogContentItem> list = RandomAnimationHelper.GetRandomAnimationList(AnimationLibraryHandler.CurrentAnimationType, false);
                if (list.Count > 0)
                {
                    AnimationHandler_Character.UpdateAnimationImmediately(RandomAnimationHelper.GetRandomAnimation_Weights(list), false);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Posture tick: in walk-around mode the mascot walks on; otherwise an even roll means Sit
        /// and an odd roll Stand, the same rule AnimationHelper uses for the first posture.
        /// </summary>
        private void RandomAnimationHelper_ChangeAnimationTypeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (!isMascotShown || MainWindow.isHold)
                {
                    return;
                }
                if (isWalkAround && SupportedModeHelper.isSupport_WalkAround)
                {
                    ChangeCurrentAnimationType(AnimationTag_CurrentPosture.WalkAround);
                }
                else
                {
                    ChangeCurrentAnimationType((int)e.NewValue % 2 == 0 ? AnimationTag_CurrentPosture.Sit : AnimationTag_CurrentPosture.Stand);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        #endregion

        #region Keyboard

        /// <summary>
        /// Direction keys walk the mascot (when long press is supported); holding the key runs.
        /// </summary>
        public void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (!SupportedModeHelper.isSupport_LongPress || !isMascotShown)
                {
                    return;
                }
                Parameter.DirectionControlParameter direction;
                int x = 0, y = 0;
                AnimationTag_Action run;
                switch (e.Key)
                {
                    case Key.Left: direction = Parameter.Direction_Left; x = -1; run = AnimationTag_Action.WalkAround_Left_Run; break;
                    case Key.Right: direction = Parameter.Direction_Right; x = 1; run = AnimationTag_Action.WalkAround_Right_Run; break;
                    case Key.Up: direction = Parameter.Direction_Up; y = -1; run = AnimationTag_Action.WalkAround_Up; break;
                    case Key.Down: direction = Parameter.Direction_Down; y = 1; run = AnimationTag_Action.WalkAround_Down; break;
                    default: return;
                }

                // A held key whose move was stopped (a run into the wall) waits for its key-up.
                if (e.IsRepeat && (moveKey != e.Key || !moveHelper.isEnable()))
                {
                    return;
                }
                int distance = e.IsRepeat ? direction.Distance_Level_2 : direction.Distance_Level_1;
                int frameDelay = e.IsRepeat ? direction.FrameDelay_Level_2 : direction.FrameDelay_Level_1;
                MoveParameters moveParameters = new MoveParameters(x * distance, y * distance, frameDelay, direction.MoveDelay, direction.RepeatTimes);
                if (e.IsRepeat)
                {
                    moveParameters.MoveDirection = run;
                }

                // Key repeats after the switch to running change nothing.
                MoveParameters current = moveHelper.Get_currentMoveParameters();
                if (e.IsRepeat && current != null && current.MoveDirection == moveParameters.MoveDirection && current.Left == moveParameters.Left && current.Top == moveParameters.Top)
                {
                    return;
                }
                moveKey = e.Key;
                moveHelper.UpdateDirection(moveParameters, AppInfo.AnimationLevel_3, true);
                moveHelper.StartMove(MoveHelper.MoveType.PressDirectionKey);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Releasing the moving key (or the synthetic key-up App sends on deactivation) stops the
        /// key move. Released keys feed the secret codes; in debug mode O/P/S/E show static images.
        /// </summary>
        public void Window_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                bool isAppDeactivated = "AppDeactivated".Equals(e.OriginalSource) || "AppDeactivated".Equals(e.Source);
                if (moveKey != Key.None && (isAppDeactivated || e.Key == moveKey))
                {
                    moveKey = Key.None;
                    StopKeyMove();
                }
                if (isAppDeactivated)
                {
                    return;
                }

                string secretKey = null;
                switch (e.Key)
                {
                    case Key.Left: secretKey = "L"; break;
                    case Key.Right: secretKey = "R"; break;
                    case Key.Up: secretKey = "U"; break;
                    case Key.Down: secretKey = "D"; break;
                    case Key.F1: secretKey = "F1"; break;
                    case Key.O:
                    case Key.P:
                    case Key.S:
                    case Key.E:
                        if (isDebugMode)
                        {
                            PlayStaticImage(e.Key.ToString());
                        }
                        break;
                }
                if (secretKey != null)
                {
                    secretKeyHelper.AddKey(secretKey);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Ends a key move: walking around resumes, otherwise the normal posture replaces the walk.
        /// </summary>
        private void StopKeyMove()
        {
            if (AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround)
            {
                moveHelper.StartMove(WindowHelper.WindowPosition.Inside, MoveHelper.MoveType.WalkAround);
            }
            else
            {
                moveHelper.StopMove();
                AnimationTag_Action action = AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                if (moveHelper.WalkAroundList.Contains(action))
                {
                    AnimationHandler_Character.SetNextAnimation(0, action);
                }
            }
        }

        private void PlayStaticImage(string key)
        {
            string path = FilePathHelper.GetStaticImage(key);
            if (!string.IsNullOrEmpty(path))
            {
                AnimationHandler_Character.UpdateAnimationImmediately(new EventParameter()
                {
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.StaticImage, 0),
                    Parameter = path,
                    Level = AppInfo.AnimationLevel_3
                }, true);
            }
        }

        /// <summary>
        /// Results of SecretKeyHelper. "" follows every match and is ignored.
        /// </summary>
        private void SecretKeyHelper_EventParameter_DllChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                switch (e.NewValue as string)
                {
                    case "PlayWindow":
                        // The first Show of a PlayWindow hides it again, so a new one is shown twice.
                        if (playWindow == null)
                        {
                            playWindow = new PlayWindow();
                            playWindow.Show();
                        }
                        playWindow.Show();
                        PlayEventAnimation(Parameter.EventAnimation_Play_List[MathExtension.GetRandomValue(0, Parameter.EventAnimation_Play_List.Count - 1)]);
                        break;
                    case "Big":
                        // Largest scale the config accepts, applied as the scale slider does.
                        appConfig.appScale = 1;
                        UpdateWindowMaxSize(1);
                        if (isMinimized)
                        {
                            MinimizeUI();
                        }
                        break;
                    case "Count":
                        secretKeyCount++;
                        secretKeyCountMax = Math.Max(secretKeyCountMax, secretKeyCount);
                        MainWindow.tempMainWindow.SecretKeyCount(secretKeyCountMax, secretKeyCount);
                        break;
                    case "Timeout":
                        if (secretKeyCount > 0)
                        {
                            MainWindow.tempMainWindow.SecretKeyCount(secretKeyCountMax, secretKeyCount, false);
                            secretKeyCount = 0;
                        }
                        break;
                    case "TestWindow_Entrance":
                        new TestWindow_Entrance().Show();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        #endregion

        #region System events

        /// <summary>
        /// The alarm: unmutes the system (AnimationHandler_Main restores the saved state on the
        /// next animation), plays the alarm animation and its sound, and clears the alarm.
        /// </summary>
        private void AlarmNotify_AlarmTimeReached(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    MuteOriginalStatus = SoundHelper.GetMasterVolumeMute();
                    SoundHelper.SetMasterVolumeMute(false);
                }
                catch (Exception ex)
                {
                    Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                }

                // In simple mode the icon comes back after the alarm.
                if (isMinimized)
                {
                    AnimationLibraryHandler.AddAnimationToQueue(AnimationLayer.Character, SimpleModeIcon());
                }
                AnimationHandler_Character.UpdateAnimationImmediately(Parameter.EventAnimation_Alarm_Dialog, true);

                isSetAlarm = false;
                if (alarmSettingWindow != null)
                {
                    alarmSettingWindow.ChangeAlarmStatus(false);
                }
                else
                {
                    alarmNotify.Stop();
                    appConfig.OneTimeAlarm = DateTime.MinValue;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Battery level (boxed int %): low-power animation on battery at the levels of
        /// AppInfo.LowPowerList, full-power animation when charging reaches 100.
        /// </summary>
        public void RemainingBatteryChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RunOnUI(() =>
            {
                int percent = (int)e.NewValue;
                int oldPercent = e.OldValue is int ? (int)e.OldValue : 0;
                bool isOnBattery = System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Offline;
                if (isOnBattery && AppInfo.LowPowerList.Contains(percent))
                {
                    PlayEventAnimation(Parameter.EventAnimation_LowPower_Dialog);
                }
                else if (!isOnBattery && percent >= 100 && oldPercent > 0 && oldPercent < 100)
                {
                    PlayEventAnimation(Parameter.EventAnimation_FullPower_Dialog);
                }
            });
        }

        /// <summary>
        /// Power source (boxed bool, true = on battery): plugging in plays the charging animation.
        /// </summary>
        public void RunningOnBatteryChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RunOnUI(() =>
            {
                if (!(bool)e.NewValue)
                {
                    PlayEventAnimation(Parameter.EventAnimation_Charging_Dialog);
                }
            });
        }

        /// <summary>
        /// Vendor AC notification. Its arguments carry no plug state, so it is only logged; the
        /// charging animation comes from RunningOnBatteryChanged.
        /// </summary>
        public void ACNotifyEvent(object sender, ACNotify.ACNotifyEventArgs e)
        {
            Logger.WriteLog(LogType.TRACE_LOG, "ACNotify event");
        }

        /// <summary>
        /// Display off (Data 0): remember the simple-mode state, enter simple mode and hide the
        /// status windows. Display on (1): restore both. Dimmed (2) changes nothing.
        /// </summary>
        public void OnMonitorPowerStateChanged(object sender, ACNotify.PowerBroadcastEventArgs e)
        {
            RunOnUI(() =>
            {
                Logger.WriteLog(LogType.TRACE_LOG, "Display state : {0}", e.Data);
                if (e.Data == 0)
                {
                    isPlayCloseAnimation = false;
                    systemInfoHandler?.FullWindowHandle_AllWindow(true, appConfig);
                    if (!isSimpleModeBeforeDisplayOff.HasValue)
                    {
                        isSimpleModeBeforeDisplayOff = isMinimized;
                        if (!isMinimized)
                        {
                            SimpleModeOnOff(true, false, false);
                        }
                    }
                }
                else if (e.Data == 1)
                {
                    isPlayCloseAnimation = true;
                    systemInfoHandler?.FullWindowHandle_AllWindow(false, appConfig);
                    if (isSimpleModeBeforeDisplayOff == false && isMinimized)
                    {
                        SimpleModeOnOff(false, true, false);
                    }
                    isSimpleModeBeforeDisplayOff = null;
                }
            });
        }

        /// <summary>
        /// Full hour: plays OClock with that hour. A minute is added, so a tick just before the
        /// full hour counts as that hour; the next tick is at the following full hour.
        /// </summary>
        private void OClockTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                DateTime now = DateTime.Now.AddMinutes(1);
                oClockTimer.Interval = TimeToFullHour(now);
                PlayEventAnimation(new DialogContentItem(Parameter.EventAnimation_OClock) { Time = now.Hour });
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Time from now to the first full hour after the given time.
        /// </summary>
        private static TimeSpan TimeToFullHour(DateTime time)
        {
            return time.Date.AddHours(time.Hour + 1) - DateTime.Now;
        }

        /// <summary>
        /// Fan speed (FanSpeed_NB, rpm): above FanSpeedThreshold_U the Hot animation plays once; it
        /// is armed again when the speed drops below FanSpeedThreshold_D.
        /// </summary>
        private void FanSpeedNotify_FanSpeedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                FanSpeed_NB fanSpeed = (FanSpeed_NB)e.NewValue;
                int speed = Math.Max(fanSpeed.CPU, fanSpeed.GPU);
                if (!isFanSpeedHot && speed > AppInfo.FanSpeedThreshold_U)
                {
                    isFanSpeedHot = true;
                    PlayEventAnimation(Parameter.EventAnimation_FanSpeed_Dialog);
                }
                else if (isFanSpeedHot && speed < AppInfo.FanSpeedThreshold_D)
                {
                    isFanSpeedHot = false;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        #endregion

        #region Helpers

        private void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Runs the action on the UI thread (the system events may come from another thread).
        /// </summary>
        private static void RunOnUI(Action action)
        {
            Action safeAction = () =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                }
            };
            if (Application.Current.Dispatcher.CheckAccess())
            {
                safeAction();
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(safeAction);
            }
        }

        /// <summary>
        /// Waits for an animation task, at most AnimationWaitTimeout ms; never throws.
        /// </summary>
        private static Task WaitAnimation(Task animation)
        {
            return Task.WhenAny(animation ?? Task.CompletedTask, Task.Delay(AnimationWaitTimeout));
        }

        #endregion
    }
}
