namespace Mascot_TX
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Class AppInfo.
    /// </summary>
    internal class AppInfo
    {
        #region Field

        #region 常數

        /// <summary>
        /// The application name
        /// </summary>
        internal const string AppName = "TX Mascot";
        /// <summary>
        /// This differs from AppName. AppName has the same value as App.MutexName and forms the
        /// registry and config paths, so changing it moves those too.
        /// </summary>
        internal const string AppTitle = "BRIVERIAMascot";

        /// <summary>
        /// The application GUID.
        /// </summary>
        internal const string AppGUID = "{3CBE43CB-C5F5-4F58-90A3-9504AED3EAA1}";

        /// <summary>
        /// The default font family
        /// </summary>
        internal const string DefaultFontFamily = "Microsoft JhengHei UI";

        #endregion

        #region Registry

        /// <summary>
        /// The program reg sub key
        /// </summary>
        internal static readonly string ProgramRegSubKey = string.Format(@"SOFTWARE\BRIVERIA\{0}", AppName);

        /// <summary>
        /// This is a per-user key. Each value name is an executable's full path, and the data holds
        /// its preference string, e.g. GpuPreferencesMode.
        /// </summary>
        internal static readonly string UserGpuPreferencesRegSubKey = @"Software\Microsoft\DirectX\UserGpuPreferences";

        /// <summary>
        /// The operate mode reg path
        /// </summary>
        internal static readonly string RLS_RegPath = @"SOFTWARE\WOW6432Node\BRIVERIA\ROG Live Service";

        /// <summary>
        /// The Operate mode Key
        /// </summary>
        internal static readonly string RLS_Info_RegPath = $@"SOFTWARE\BRIVERIA\RLSInfo\Clients\{AppInfo.AppName}";

        /// <summary>
        /// gpu preferences mode
        /// </summary>
        internal static readonly string GpuPreferencesMode = "GpuPreference=1;";

        #endregion

        #region 路徑

        /// <summary>
        /// The base dir
        /// </summary>
        internal static readonly string BaseDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location.EndsWith(".exe") ? System.Reflection.Assembly.GetExecutingAssembly().Location : System.Reflection.Assembly.GetEntryAssembly().Location);

        /// <summary>
        /// The Mascot.exe location
        /// </summary>
        internal static readonly string BaseExe = (System.Reflection.Assembly.GetExecutingAssembly().Location.EndsWith(".exe") ? System.Reflection.Assembly.GetExecutingAssembly().Location : System.Reflection.Assembly.GetEntryAssembly().Location);

        /// <summary>
        /// The configuration dir
        /// </summary>
        internal static readonly string ConfigDir = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"BRIVERIA\" + AppName);

        /// <summary>
        /// The MSI_ registry path
        /// </summary>
        internal static readonly string MSI_RegistryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + AppGUID;

        /// <summary>
        /// The path customize configuration
        /// </summary>
        internal static readonly string Path_CustomizeConfig = Path.Combine(BaseDir, "CustomizeConfig.json");

        /// <summary>
        /// The path dialog content configuration default
        /// </summary>
        internal static readonly string Path_DialogContentConfig_Default = Path.Combine(BaseDir, "Data", "DialogContentConfig.json");

        /// <summary>
        /// The path dialog content configuration en
        /// </summary>
        internal static readonly string Path_DialogContentConfig_en = Path.Combine(BaseDir, "Data", "DialogContentConfig_en.json");

        /// <summary>
        /// The path dialog content configuration zh tw
        /// </summary>
        internal static readonly string Path_DialogContentConfig_zh_tw = Path.Combine(BaseDir, "Data", "DialogContentConfig_zh-tw.json");

        /// <summary>
        /// The path dialog content configuration zh cn
        /// </summary>
        internal static readonly string Path_DialogContentConfig_zh_cn = Path.Combine(BaseDir, "Data", "DialogContentConfig_zh-cn.json");

        /// <summary>
        /// The Folder of dialog xaml default
        /// </summary>
        internal static readonly string Dir_DialogContent_Xaml_Default = Path.Combine(BaseDir, @"Data\DialogContent");

        /// <summary>
        /// The Folder of dialog xaml en
        /// </summary>
        internal static readonly string Dir_DialogContent_Xaml_en = Path.Combine(BaseDir, @"Data\DialogContent\en");

        /// <summary>
        /// The Folder of dialog xaml zh-tw
        /// </summary>
        internal static readonly string Dir_DialogContent_Xaml_zh_tw = Path.Combine(BaseDir, @"Data\DialogContent\zh-tw");

        /// <summary>
        /// The Folder of dialog xaml zh-cn
        /// </summary>
        internal static readonly string Dir_DialogContent_Xaml_zh_cn = Path.Combine(BaseDir, @"Data\DialogContent\zh-cn");

        /// <summary>
        /// The decrypt key
        /// </summary>
        internal static readonly string Decrypt_Key = "YOUR_DECRYPT_KEY";

        /// <summary>
        /// The path root icon
        /// </summary>
        internal static readonly string Path_RootIcon = $@"{AppInfo.BaseDir}\{AppInfo.AppName}.ico";

        #endregion

        #region 驗證相關

        /// <summary>
        /// The CN BRIVERIA list
        /// </summary>
        internal static readonly List<string> CN_BRIVERIA_List = new List<string>() { "ObroDor Computer Inc.", "OBRODOR COMPUTER INCORPORATION" };

        /// <summary>
        /// The CN json
        /// </summary>
        internal static readonly string CN_Json = "Json.NET (.NET Foundation)";

        #endregion

        #region DLl Path

        /// <summary>
        /// All library paths resolve against BaseDir. That is the executing assembly's folder when
        /// it is an .exe, and otherwise the entry assembly's folder.
        /// </summary>
        internal static readonly string DllName_AlarmClock_Chime = Path.Combine(BaseDir, "AlarmClock_Chime.dll");

        /// <summary>
        /// Not among the libraries CheckDllSign verifies.
        /// </summary>
        internal static readonly string DllName_ATK = Path.Combine(BaseDir, "ATK.dll");

        /// <summary>
        /// CheckDllSign checks this against CN_BRIVERIA_List.
        /// </summary>
        internal static readonly string DllName_AutoMapper = Path.Combine(BaseDir, "AutoMapper.dll");

        /// <summary>
        /// The name of the dll name resource delivery interface
        /// </summary>
        internal static readonly string DllName_CIPModule = Path.Combine(BaseDir, "CIPModule.dll");

        /// <summary>
        /// Not among the libraries CheckDllSign verifies.
        /// </summary>
        internal static readonly string DllName_FanSpeed = Path.Combine(BaseDir, "FanSpeed.dll");

        /// <summary>
        /// This is the only library checked against CN_Json rather than CN_BRIVERIA_List.
        /// </summary>
        internal static readonly string DllName_Newtonsoft = Path.Combine(BaseDir, "Newtonsoft.Json.dll");

        /// <summary>
        /// Not among the libraries CheckDllSign verifies.
        /// </summary>
        internal static readonly string DllName_PowerNotifyLibrary = Path.Combine(BaseDir, "PowerNotifyLibrary.dll");

        /// <summary>
        /// CheckDllSign checks this against CN_BRIVERIA_List.
        /// </summary>
        internal static readonly string DllName_XamlAnimatedGif = Path.Combine(BaseDir, "XamlAnimatedGif.dll");

        /// <summary>
        /// Not among the libraries CheckDllSign verifies.
        /// </summary>
        internal static readonly string DllName_TXControl = Path.Combine(BaseDir, "TXControl.dll");

        #endregion

        #region StaticImageDir

        /// <summary>
        /// This is a folder name only, not a path, so callers must combine it with a base
        /// directory.
        /// </summary>
        internal static readonly string FolderName_StaticImage = "StaticImage";

        #endregion

        #region cmd command

        /// <summary>
        /// App compares this exactly, case-sensitive, against args[1] only. Startup launches then
        /// exit unless the Windows StartUp flag is on.
        /// </summary>
        internal static readonly string Command_startup = "/startup";

        /// <summary>
        /// This is also compared exactly against args[1]. It lets the app run even when another
        /// instance already holds the mutex.
        /// </summary>
        internal static readonly string Command_duplicate = "/duplicate";

        /// <summary>
        /// Unlike the other switches this has no leading slash, so it must be passed exactly as
        /// written.
        /// </summary>
        internal static readonly string Command_SimpleMode = "SimpleMode";

        /// <summary>
        /// Same exact-match form as the other switches, with a leading slash and case kept.
        /// </summary>
        internal static readonly string Command_ManualUpdate = "/ManualUpdate";

        #endregion

        /// <summary>
        /// The fan speed threshold u
        /// </summary>
        internal static readonly int FanSpeedThreshold_U = 3900;

        /// <summary>
        /// The fan speed threshold d
        /// </summary>
        internal static readonly int FanSpeedThreshold_D = 3500;

        /// <summary>
        /// The low power list
        /// </summary>
        internal static readonly List<int> LowPowerList = new List<int> { 20, 15, 10, 7, 5 };

        /// <summary>
        /// The default width
        /// </summary>
        internal static readonly int DefaultWidth = 300;

        /// <summary>
        /// The default height
        /// </summary>
        internal static readonly int DefaultHeight = 300;

        /// <summary>
        /// The default location__ left
        /// </summary>
        internal static readonly int DefaultLocation_Left = 300;

        /// <summary>
        /// The default location__ top
        /// </summary>
        internal static readonly int DefaultLocation_Top = 300;

        /// <summary>
        /// The default scale
        /// </summary>
        internal static readonly double DefaultScale = 0.55;

        /// <summary>
        /// The simple mode max scale of mascot
        /// </summary>
        internal static readonly double SimpleModeDefaul_MaxScale = 0.5;

        /// <summary>
        /// The simple mode Min scale of mascot
        /// </summary>
        internal static readonly double SimpleModeDefaul_MinScale = 0.4;

        /// <summary>
        /// The animation level 1
        /// </summary>
        internal static readonly int AnimationLevel_1 = 100;

        /// <summary>
        /// The animation level 2
        /// </summary>
        internal static readonly int AnimationLevel_2 = 200;

        /// <summary>
        /// The animation level 3
        /// </summary>
        internal static readonly int AnimationLevel_3 = 300;

        /// <summary>
        /// The animation level 4
        /// </summary>
        internal static readonly int AnimationLevel_4 = 400;

        /// <summary>
        /// The animation level 5
        /// </summary>
        internal static readonly int AnimationLevel_5 = 500;

        #endregion
    }
}
