/*
 * Gathers the application's fixed settings as static members: registry subkeys, per-user folders,
 * data and DLL paths, command-line switches and numeric defaults. Most paths are built once, when
 * the class is first touched, from BaseDir or the local application data folder. Static readonly
 * initializers run in textual order, so BaseDir must stay above every field that combines with it.
 * If it moved below them, Path.Combine would receive null and type initialization would fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Mascot_TX
{
    /// <summary>
    /// Holds no instance state. Every member is const or static readonly.
    /// </summary>
    internal class AppInfo
    {
        #region AppName
        // 基本資訊設定
        internal const string AppName = "TX Mascot";
        internal const string AppTitle = "BRIVERIAMascot";
        internal const string AppGUID = "{3CBE43CB-C5F5-4F58-90A3-9504AED3EAA1}";
        internal const string DefaultFontFamily = "Microsoft JhengHei UI";
        #endregion

        #region Registry
        // 登錄機碼
        internal static readonly string ProgramRegSubKey = $@"SOFTWARE\BRIVERIA\{AppName}";
        /// <summary>
        /// Each subkey includes AppName, so ProgramRegSubKey resolves to SOFTWARE\BRIVERIA\TX
        /// Mascot and DiagnosisRegSubKey adds " Diagnosis" to that.
        /// </summary>
        internal static readonly string DiagnosisRegSubKey = $@"SOFTWARE\BRIVERIA\{AppName} Diagnosis";
        internal static readonly string UserGpuPreferencesRegSubKey = @"Software\Microsoft\DirectX\UserGpuPreferences";
        /// <summary>
        /// Names the WOW6432Node branch explicitly, which points at the 32-bit registry view from a
        /// 64-bit view.
        /// </summary>
        internal static readonly string RLS_RegPath = @"SOFTWARE\WOW6432Node\BRIVERIA\ROG Live Service";
        internal static readonly string RLS_Info_RegPath = $@"SOFTWARE\BRIVERIA\RLSInfo\Clients\{AppName}";
        /// <summary>
        /// A value string ending in a semicolon. Its number is kept exactly as given.
        /// </summary>
        internal static readonly string GpuPreferencesMode = "GpuPreference=1;";
        #endregion

        #region Folder Directories
        // 資料夾路徑
        internal static readonly string BaseDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location.EndsWith(".exe") ? Assembly.GetExecutingAssembly().Location : Assembly.GetEntryAssembly().Location);
        /// <summary>
        /// Uses the same selection as BaseDir but keeps the full file path instead of its
        /// directory.
        /// </summary>
        internal static readonly string BaseExe = Assembly.GetExecutingAssembly().Location.EndsWith(".exe") ? Assembly.GetExecutingAssembly().Location : Assembly.GetEntryAssembly().Location;
        /// <summary>
        /// Per-user folders sit under LocalApplicationData. Wallpaper, MemeGenerator and Temp are
        /// subfolders of ConfigDir's path.
        /// </summary>
        internal static readonly string ConfigDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), $@"BRIVERIA\{AppName}");
        internal static readonly string WallpaperDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), $@"BRIVERIA\{AppName}\Wallpaper");
        /// <summary>
        /// The only MemeGenerator path under the install directory. It is distinct from
        /// MemeCreatorDir, which is per user.
        /// </summary>
        internal static readonly string MemeCreatorSourceDir = Path.Combine(BaseDir, $@"Source\MemeGenerator");
        internal static readonly string MemeCreatorDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), $@"BRIVERIA\{AppName}\MemeGenerator");
        internal static readonly string TempDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), $@"BRIVERIA\{AppName}\Temp");
        #endregion

        #region File Directories
        // 檔案路徑
        internal static readonly string MSI_RegistryPath = $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AppGUID}";
        internal static readonly string Path_CustomizeConfig = Path.Combine(BaseDir, $"CustomizeConfig.json");
        /// <summary>
        /// There is one default file plus en, zh-tw and zh-cn variants. The XAML directories below
        /// follow the same four-way split.
        /// </summary>
        internal static readonly string Path_DialogContentConfig_Default = Path.Combine(BaseDir, "Data\\DialogContentConfig.json");
        internal static readonly string Path_DialogContentConfig_en = Path.Combine(BaseDir, "Data\\DialogContentConfig_en.json");
        internal static readonly string Path_DialogContentConfig_zh_tw = Path.Combine(BaseDir, "Data\\DialogContentConfig_zh-tw.json");
        internal static readonly string Path_DialogContentConfig_zh_cn = Path.Combine(BaseDir, "Data\\DialogContentConfig_zh-cn.json");
        internal static readonly string Path_DataCollectionConfig = Path.Combine(BaseDir, "Data\\DCConfig.json");
        #endregion

        #region Del Dib
        internal static readonly string Dir_DialogContent_Xaml_Default = Path.Combine(BaseDir, "Data\\DialogContent");
        internal static readonly string Dir_DialogContent_Xaml_en = Path.Combine(BaseDir, "Data\\DialogContent\\en");
        internal static readonly string Dir_DialogContent_Xaml_zh_tw = Path.Combine(BaseDir, "Data\\DialogContent\\zh-tw");
        internal static readonly string Dir_DialogContent_Xaml_zh_cn = Path.Combine(BaseDir, "Data\\DialogContent\\zh-cn");
        internal static readonly string Decrypt_Key = "<DECRYPT_KEY>"; 
        #endregion

        #region Directories with Icon
        /// <summary>
        /// Built by string interpolation rather than Path.Combine, and it gives BaseDir\TX
        /// Mascot.ico.
        /// </summary>
        internal static readonly string Path_RootIcon = $@"{BaseDir}\{AppName}.ico";
        #endregion

        #region Correct Name
        internal static readonly List<string> CN_BRIVERIA_List = new List<string> { @"BRIVERIATeK Computer Inc.", "ASUSTEK COMPUTER INCORPORATION" };
        internal static readonly string CN_Json = @"Json.NET";
        #endregion
        #region Dll Name
        /// <summary>
        /// Despite the "DllName" prefix, each value is a full path under BaseDir, not a bare file
        /// name.
        /// </summary>
        internal static readonly string DllName_AlarmClock_Chime = Path.Combine(BaseDir, "AlarmClock_Chime.dll");
        internal static readonly string DllName_ATK = Path.Combine(BaseDir, "ATK.dll");
        internal static readonly string DllName_AutoMapper = Path.Combine(BaseDir, "AutoMapper.dll");
        internal static readonly string DllName_CIPModule = Path.Combine(BaseDir, "CIPModule.dll");
        internal static readonly string DllName_FanSpeed = Path.Combine(BaseDir, "FanSpeed.dll");
        internal static readonly string DllName_Newtonsoft = Path.Combine(BaseDir, "Newtonsoft.Json.dll");
        internal static readonly string DllName_PowerNotifyLibrary = Path.Combine(BaseDir, "PowerNotifyLibrary.dll");
        internal static readonly string DllName_XamlAnimatedGif = Path.Combine(BaseDir, "XamlAnimatedGif.dll");
        internal static readonly string DllName_TXControl = Path.Combine(BaseDir, "TXControl.dll");
        #endregion

        #region Folder Name
        internal static readonly string FolderName_StaticImage = $"StaticImage";
        #endregion

        #region Command
        internal static readonly string Command_startup = @"/startup";
        internal static readonly string Command_duplicate = @"/duplicate";
        /// <summary>
        /// The only command value without a leading slash.
        /// </summary>
        internal static readonly string Command_SimpleMode = @"SimpleMode";
        internal static readonly string Command_ManualUpdate = @"/ManualUpdate";
        #endregion

        #region FanSpeed
        internal static readonly int FanSpeedThreshold_U = 3900;
        /// <summary>
        /// FanSpeedThreshold_D is 400 below FanSpeedThreshold_U. GetFanSpeed produces multiples of
        /// 100, so both values can be matched exactly.
        /// </summary>
        internal static readonly int FanSpeedThreshold_D = 3500;
        #endregion

        #region Power
        /// <summary>
        /// Listed in descending order, from 20 down to 5.
        /// </summary>
        internal static readonly List<int> LowPowerList = new List<int> { 20, 15, 10, 7, 5 };
        #endregion

        #region Default Window Size
        internal static readonly int DefaultWidth = 300;
        internal static readonly int DefaultHeight = 300;
        #endregion

        #region Default Location
        internal static readonly int DefaultLocation_Left = 300;
        internal static readonly int DefaultLocation_Top = 300;
        #endregion

        #region Default On Screen
        /// <summary>
        /// Given as a fraction, so 0.5 stands for half.
        /// </summary>
        internal static readonly double DefaultMinPercentOnScreen = 0.5;
        #endregion

        #region Scale
        /// <summary>
        /// Lies above the SimpleMode range of 0.4 to 0.5 defined below.
        /// </summary>
        internal static readonly double DefaultScale = 0.55;
        #endregion

        #region SimpleMode default
        internal static readonly double SimpleModeDefaul_MaxScale = 0.5;
        internal static readonly double SimpleModeDefaul_MinScale = 0.4;
        #endregion

        #region Key
        internal static readonly string PreInstallSubKey = $@"PreInstall";
        internal static readonly string FirstStartupSubKey = $@"FirstStartup";
        /// <summary>
        /// Stored as the string "0", whereas the threshold is an int.
        /// </summary>
        internal static readonly string StartupDelayDefault = $@"0";
        /// <summary>
        /// 60 * 60 gives 3600.
        /// </summary>
        internal static readonly int StartupDelayThreshold = 60 * 60;
        #endregion

        #region Animation
        /// <summary>
        /// The five levels rise in equal steps of 100, from 100 to 500.
        /// </summary>
        internal static readonly int AnimationLevel_1 = 100;
        internal static readonly int AnimationLevel_2 = 200;
        internal static readonly int AnimationLevel_3 = 300;
        internal static readonly int AnimationLevel_4 = 400;
        internal static readonly int AnimationLevel_5 = 500;
        #endregion
    }
}
