/*
 * Loads mascot animation frames, the app's window and alarm settings, customized package lists and
 * dialog text from JSON sources, and writes settings and dialog items back as indented JSON.
 * JsonToAnimationFrame picks a frame source from the parameter it is given. That source is a
 * signed packed image library holding its own config and bitmaps, a folder of images with a
 * Config.json, or a config embedded in the assembly for the time and static-image cases.
 * LoadAppConfig and SaveAppConfig read and write Config.json under AppInfo.ConfigDir and copy
 * values to and from the shared MainWindowViewModel.MainWindowViewModelHelper instance. Nearly
 * every public method catches its own exceptions and logs them, so a failure leaves defaults or
 * partial results in place and nothing is thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.Xaml;
using SetupLibrary;

namespace Mascot_TX
{
    public class JsonHelper
    {
        /// <summary>
        /// Cache for DialogContentConfigPath; empty means the path has not been resolved yet.
        /// </summary>
        private static string _DialogContentConfigPath = string.Empty;
        /// <summary>
        /// Fills list with the frames of one animation, choosing the source from Parameter: "" uses
        /// the group's packed library path, "Time" uses the embedded time config, and an action in
        /// ExceptionList_Animation uses the packed path built with Parameter. Otherwise StaticImage
        /// loads a file by name, CustomizedPath looks under Base_path/Action/Image_Dll/Parameter,
        /// and any other action is logged and leaves Frames empty.
        /// </summary>
        public static void JsonToAnimationFrame(
            string Base_path,
            AnimationGroup AnimationKey,
            Animation_Data list,
            string Parameter = "")
        {
            try
            {
                // Clearing first is what the two embedded-resource loaders rely on, since they
                // only append frames.
                list.Frames.Clear();
                string Master_Path = "";
                if (Parameter == "")
                {
                    Master_Path = AnimationGroup.GetAnimationPath(AnimationKey, ImageType.dll, Base_path, "");
                }
                else
                {
                    if (Parameter == "Time")
                    {
                        LoadTimeAnimation(AnimationKey, list);
                        return;
                    }
                    else
                    {
                        if (AnimationHelper.ExceptionList_Animation.Contains(AnimationKey.Character_Action))
                        {
                            Master_Path = AnimationGroup.GetAnimationPath(AnimationKey, ImageType.dll, Base_path, Parameter);
                        }
                        else
                        {
                            if (AnimationKey.Character_Action == AnimationTag_Action.StaticImage)
                            {
                                LoadStaticImageToAnimation(Parameter, list);
                                return;
                            }
                            else if (AnimationKey.Character_Action == AnimationTag_Action.CustomizedPath)
                            {
                                Master_Path = Path.Combine(Base_path, "Action", "Image_Dll", Parameter);
                            }
                            else
                            {
                                Logger.log_error("Error : Unknown Parameter : " + Parameter, 0, MethodInfo.GetCurrentMethod());
                                return;
                            }
                        }
                    }
                }
                // When the packed library file is missing, the else branch falls back to the image
                // folder of the group built with an empty parameter, not with Parameter.
                if (File.Exists(Master_Path))
                {
                    // A package whose signature does not match an entry in CN_BRIVERIA_List is not
                    // opened, and the list stays empty with nothing logged here.
                    if (!CertificatesHelper.IsSignLegal(Master_Path, AppInfo.CN_BRIVERIA_List))
                    {
                        return;
                    }
                    ImageDllHelper imageDllHelper = new ImageDllHelper();
                    // The unpacked dictionary must contain "version", "config" and "bitmaps"
                    // entries; a missing one throws and is logged by the outer catch with no
                    // frames added.
                    Dictionary<string, object> dict = imageDllHelper.GetAnimation_Dll(Master_Path);
                    if (!dict.TryGetValue("version", out object version))
                    {
                        throw new Exception("Unable to get version");
                    }
                    if (!dict.TryGetValue("config", out object config))
                    {
                        throw new Exception("Unable to get config");
                    }
                    if (!dict.TryGetValue("bitmaps", out object bitmaps))
                    {
                        throw new Exception("Unable to get bitmaps");
                    }

                    // The casts assume config is the JSON text and bitmaps maps image names to
                    // bitmaps; any other type throws InvalidCastException, which is caught below.
                    var bitmapDic = (Dictionary<string, Bitmap>)bitmaps;
                    var str = (string)config;
                    Animation_Data_Json animationDataJson = Newtonsoft.Json.JsonConvert.DeserializeObject<Animation_Data_Json>(str);

                    // If the config text deserializes to null, this line throws
                    // NullReferenceException and the method ends in the catch with an empty list.
                    list.Animation_Parameter.MaxSize_H = animationDataJson.MaxSize_H;
                    list.Animation_Parameter.MaxSize_W = animationDataJson.MaxSize_W;
                    list.Animation_Parameter.Repeat_Offset_X = animationDataJson.Repeat_Offset_X;
                    list.Animation_Parameter.Repeat_Offset_Y = animationDataJson.Repeat_Offset_Y;
                    list.Animation_Parameter.Layer = animationDataJson.Layer;

                    // Frames are appended one by one, so an exception partway through leaves the
                    // earlier frames in list.
                    foreach (var frameJson in animationDataJson.Frames)
                    {
                        AnimationFrame NewFrame = new AnimationFrame();
                        if (!String.IsNullOrWhiteSpace(frameJson.Image))
                        {
                            // A name absent from the bitmap dictionary is logged, but the frame is
                            // still added without an image so its position and delay keep the
                            // sequence timing.
                            if (bitmapDic.ContainsKey(frameJson.Image))
                            {
                                NewFrame.ImageSource = ImageHelper.BitmapToImageSource(bitmapDic[frameJson.Image]);
                            }
                            else
                            {
                                Logger.log_error(string.Format("Error : The {0} did not exist the key : {1}."
                                    , AnimationGroup.GetAnimationPath(AnimationKey, ImageType.dll, Base_path, ""),
                                    frameJson.Image),
                                    0,
                                    MethodInfo.GetCurrentMethod());
                            }
                        }
                        else
                        {
                            NewFrame.ImagePath = "";
                        }

                        // Offsets and delay are copied from the JSON for every frame, including
                        // frames with a blank Image, which act as empty steps in the sequence.
                        NewFrame.Window_X = frameJson.X;
                        NewFrame.Window_Y = frameJson.Y;
                        NewFrame.Delay = frameJson.Delay;
                        list.Frames.Add(NewFrame);
                    }
                }
                else
                {
                    string AnimationImagePath = AnimationGroup.GetAnimationPath(AnimationKey, ImageType.image, Base_path, "");
                    // The config is read from Config.json inside the same image folder the frame
                    // files are resolved against.
                    string JsonPath = Path.Combine(AnimationGroup.GetAnimationPath(AnimationKey, ImageType.image, Base_path, ""), "Config.json");
                    // A missing Config.json makes ReadAllText throw, which is logged by the outer
                    // catch and leaves Frames empty.
                    string text = File.ReadAllText(JsonPath);
                    Animation_Data_Json animationDataJson = Newtonsoft.Json.JsonConvert.DeserializeObject<Animation_Data_Json>(text);

                    list.Animation_Parameter.MaxSize_H = animationDataJson.MaxSize_H;
                    list.Animation_Parameter.MaxSize_W = animationDataJson.MaxSize_W;
                    list.Animation_Parameter.Repeat_Offset_X = animationDataJson.Repeat_Offset_X;
                    list.Animation_Parameter.Repeat_Offset_Y = animationDataJson.Repeat_Offset_Y;
                    list.Animation_Parameter.Layer = animationDataJson.Layer;

                    foreach (var frameJson in animationDataJson.Frames)
                    {
                        AnimationFrame NewFrame = new AnimationFrame();
                        if (!String.IsNullOrWhiteSpace(frameJson.Image))
                        {
                            // Frame image names are relative to the animation's image folder; only
                            // the path is stored here, and no image is loaded at this point.
                            string imagePath = Path.Combine(AnimationImagePath, frameJson.Image);
                            // A missing image file is logged and the frame is still added with no
                            // ImagePath set.
                            if (File.Exists(imagePath))
                            {
                                NewFrame.ImagePath = imagePath;
                            }
                            else
                            {
                                Logger.log_error("Image not exist : " + frameJson.Image, 0, MethodInfo.GetCurrentMethod());
                            }
                        }
                        else
                        {
                            NewFrame.ImagePath = "";
                        }
                        NewFrame.Window_X = frameJson.X;
                        NewFrame.Window_Y = frameJson.Y;
                        NewFrame.Delay = frameJson.Delay;
                        list.Frames.Add(NewFrame);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.log_error("Error : " + e.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
            return;
        }

        /// <summary>
        /// Writes the current app config to Config.json. When isCorrection is set, the saved
        /// position is shifted from the full window to where the scaled content sits. Working on a
        /// clone keeps the live appConfig position unchanged.
        /// </summary>
        public static void SaveAppConfig(bool isCorrection = false)
        {
            try
            {

                // File.Exists is tested against the directory path, and CreateDirectory does
                // nothing when the directory already exists.
                if (!File.Exists(AppInfo.ConfigDir))
                {
                    System.IO.Directory.CreateDirectory(AppInfo.ConfigDir);
                }

                Logger.WriteLog(LogType.INFO_LOG, "ConfigDir : {0}", AppInfo.ConfigDir);

                MainWindowViewModel.AppConfig appConfig = (MainWindowViewModel.AppConfig)MainWindowViewModel.MainWindowViewModelHelper.appConfig.Clone();
                System.Windows.Size originalSize = MainWindowViewModel.MainWindowViewModelHelper.originalSize;
                // Example: Windows_Width 400, originalSize.Width 300 and appScale 0.5 give (400 -
                // 150) / 2 = 125 added to windowLeft, which centers the scaled width horizontally.
                if (isCorrection && !originalSize.IsEmpty)
                {
                    appConfig.windowLeft += (MainWindowViewModel.MainWindowViewModelHelper.Windows_Width - originalSize.Width * appConfig.appScale) / 2;
                    // Vertically, with Windows_Height 500, originalSize.Height 400 and scale 0.5
                    // the gap is 300. Simple mode adds half of it (150), centering the content;
                    // otherwise the full 300 is added, so the saved top matches content resting on
                    // the window's bottom edge.
                    if (SupportedModeHelper.isSupport_SimpleMode)
                    {
                        appConfig.windowTop += (MainWindowViewModel.MainWindowViewModelHelper.Windows_Height - originalSize.Height * appConfig.appScale) / 2;
                    }
                    else
                    {
                        appConfig.windowTop += (MainWindowViewModel.MainWindowViewModelHelper.Windows_Height - originalSize.Height * appConfig.appScale);
                    }
                }
                _SaveAppConfig(appConfig);
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
                try
                {
                    // If the correction or first save failed, the live uncorrected config is
                    // written instead, so a config file is still produced.
                    _SaveAppConfig(MainWindowViewModel.MainWindowViewModelHelper.appConfig);
                }
                catch (Exception e1)
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e1.ToString());
                }
            }

            try
            {
                // Runs whether or not the save succeeded, and grants access on the Config.json
                // path under ConfigDir.
                FilePathHelper.GrandAccess(Path.Combine(AppInfo.ConfigDir, "Config.json"));
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }

        /// <summary>
        /// Serializes and overwrites Config.json. A null config serializes to the text "null"
        /// rather than whitespace, so the explicit null check is what blocks writing it.
        /// </summary>
        private static void _SaveAppConfig(MainWindowViewModel.AppConfig appConfig)
        {
            string text = Newtonsoft.Json.JsonConvert.SerializeObject(appConfig, Formatting.Indented);
            if (string.IsNullOrWhiteSpace(text) || appConfig == null)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : appConfig is null or SerializeObject IsNullOrWhiteSpace : {0}", text);
                return;
            }
            System.IO.File.WriteAllText(Path.Combine(AppInfo.ConfigDir, "Config.json"), text);
        }

        /// <summary>
        /// Reads Config.json into the shared view model and applies scale, flags, window position
        /// and any pending one-time alarm. A missing file, or content that deserializes to null,
        /// applies built-in defaults instead. dpiScale is used for the on-screen check and stored
        /// in the default config.
        /// </summary>
        public static void LoadAppConfig(System.Windows.DpiScale dpiScale)
        {
            try
            {
                MainWindowViewModel mwvmTemp = MainWindowViewModel.MainWindowViewModelHelper;
                Logger.WriteLog(LogType.INFO_LOG, "ConfigDir : {0}", AppInfo.ConfigDir);
                string FullPath = Path.Combine(AppInfo.ConfigDir, "Config.json");
                bool useDefaultConfig = false;
                if (File.Exists(FullPath))
                {
                    // Malformed JSON throws here and goes straight to the outer catch, so neither
                    // the loaded values nor the defaults block below are applied in that case.
                    MainWindowViewModel.AppConfig appConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<MainWindowViewModel.AppConfig>(File.ReadAllText(FullPath));
                    if (appConfig == null)
                    {
                        useDefaultConfig = true;
                        try
                        {
                            Logger.WriteLog(LogType.ERROR_LOG, "Read the config file error. Path : {0}", FullPath);
                            Logger.WriteLog(LogType.ERROR_LOG, "The config content : {0}", File.ReadAllText(FullPath));
                        }
                        catch (Exception e)
                        {
                            Logger.log_error("Error : " + e.ToString(), 0, MethodInfo.GetCurrentMethod());
                        }
                        Logger.WriteLog(LogType.ERROR_LOG, "Delete the config file.");
                        // A config that parses to null is deleted after its content is logged, so
                        // the next save starts from a fresh file.
                        File.Delete(FullPath);
                    }
                    else
                    {
                        MainWindowViewModel.MainWindowViewModelHelper.appConfig = appConfig;
                        MainWindowViewModel.AppConfig tempAppConfig = MainWindowViewModel.MainWindowViewModelHelper.appConfig;
                        // Scale must lie in (0, 1]; values such as 0, 1.5 or NaN (every comparison
                        // with NaN is false) fall back to AppInfo.DefaultScale.
                        if (!(tempAppConfig.appScale > 0.0 && tempAppConfig.appScale <= 1))
                        {
                            tempAppConfig.appScale = AppInfo.DefaultScale;
                        }
                        mwvmTemp.Scale = tempAppConfig.appScale;
                        mwvmTemp.isTopmost = tempAppConfig.isTopMost;
                        mwvmTemp.isMute = tempAppConfig.isMute;
                        mwvmTemp.isMinimized = tempAppConfig.isSimpleMode;
                        mwvmTemp.isWalkAround = tempAppConfig.isWalkAroundMode;
                        mwvmTemp.isShowSystemStatus = tempAppConfig.isShowSystemInfoWindow;
                        // The on-screen test below uses Windows_Width and Windows_Height as they
                        // stand after this call, so the call must stay before it.
                        mwvmTemp.UpdateWindowMaxSize(mwvmTemp.Scale, false, false);
                        // A saved position whose window rectangle is not on any screen, for
                        // example after a monitor is removed, is replaced by the default location.
                        if (WindowHelper.IsOnScreen(new System.Drawing.Rectangle((int)tempAppConfig.windowLeft, (int)tempAppConfig.windowTop, (int)mwvmTemp.Windows_Width, (int)mwvmTemp.Windows_Height), true, dpiScale, null))
                        {
                            mwvmTemp.Windows_Left = tempAppConfig.windowLeft;
                            mwvmTemp.Windows_Top = tempAppConfig.windowTop;
                        }
                        else
                        {
                            Logger.log_trace(string.Format("Position x:{0}, y:{1} out of screen. Set to default.",
                                    tempAppConfig.windowLeft, tempAppConfig.windowTop), MethodInfo.GetCurrentMethod());
                            mwvmTemp.Windows_Left = AppInfo.DefaultLocation_Left;
                            mwvmTemp.Windows_Top = AppInfo.DefaultLocation_Top;
                        }
                        // Only alarms still in the future are restored, and only hour and minute
                        // are kept: 14:30:45 becomes a 14:30:00 TimeSpan and the date is dropped.
                        if (tempAppConfig.OneTimeAlarm > DateTime.Now)
                        {
                            TimeSpan LastAlarm = new TimeSpan(tempAppConfig.OneTimeAlarm.Hour, tempAppConfig.OneTimeAlarm.Minute, 0);
                            MainWindowViewModel.MainWindowViewModelHelper.alarmNotify.AddAlarm(LastAlarm);
                            MainWindowViewModel.MainWindowViewModelHelper.alarmNotify.Start();
                            MainWindowViewModel.MainWindowViewModelHelper.AlarmTime = LastAlarm;
                            // The alarm window is created on demand with the loaded scale and
                            // owned by MainWindow.tempWindow before its status is switched on.
                            if (MainWindowViewModel.MainWindowViewModelHelper.alarmSettingWindow == null)
                            {
                                MainWindowViewModel.MainWindowViewModelHelper.alarmSettingWindow = new AlarmSettingWindow(tempAppConfig.appScale, LastAlarm);
                                MainWindowViewModel.MainWindowViewModelHelper.alarmSettingWindow.Owner = MainWindow.tempWindow;
                            }
                            MainWindowViewModel.MainWindowViewModelHelper.alarmSettingWindow.ChangeAlarmStatus(true);
                        }
                    }
                }
                else
                {
                    useDefaultConfig = true;
                }

                // Defaults are written into the existing shared appConfig object, as well as into
                // the view model properties, so a later save persists them.
                if (useDefaultConfig)
                {
                    MainWindowViewModel.AppConfig tempAppConfig = MainWindowViewModel.MainWindowViewModelHelper.appConfig;
                    tempAppConfig.appScale = AppInfo.DefaultScale;
                    tempAppConfig.windowLeft = AppInfo.DefaultLocation_Left;
                    tempAppConfig.windowTop = AppInfo.DefaultLocation_Top;
                    tempAppConfig.mDpiScale = dpiScale;
                    mwvmTemp.Scale = tempAppConfig.appScale;
                    mwvmTemp.Windows_Left = AppInfo.DefaultLocation_Left;
                    mwvmTemp.Windows_Top = AppInfo.DefaultLocation_Top;
                    mwvmTemp.isTopmost = true;
                    mwvmTemp.isMute = false;
                    mwvmTemp.isMinimized = false;
                    mwvmTemp.isShowSystemStatus = true;
                }
            }
            catch (Exception e)
            {
                Logger.log_error("Error : " + e.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
            return;
        }

        /// <summary>
        /// Builds frames from the embedded config whose resource name ends with "Time.Config.json".
        /// Every frame with a non-blank Image shows the same packaged PNG, named from
        /// AnimationKey.Time's ToString under Resource/AnimationImage/Time.
        /// </summary>
        private static void LoadTimeAnimation(
            AnimationGroup AnimationKey,
            Animation_Data list)
        {
            try
            {
                Assembly myAssembly = Assembly.GetExecutingAssembly();
                // Single throws when no resource name, or more than one, ends with this suffix;
                // the catch below then logs and no frames are added.
                string ResourceName = myAssembly.GetManifestResourceNames().Single(str => str.EndsWith("Time.Config.json"));

                using (Stream memStm = myAssembly.GetManifestResourceStream(ResourceName))
                {
                    using (StreamReader reader = new StreamReader(memStm))
                    {
                        Animation_Data_Json animationDataJson = Newtonsoft.Json.JsonConvert.DeserializeObject<Animation_Data_Json>(reader.ReadToEnd());

                        list.Animation_Parameter.MaxSize_H = animationDataJson.MaxSize_H;
                        list.Animation_Parameter.MaxSize_W = animationDataJson.MaxSize_W;
                        list.Animation_Parameter.Repeat_Offset_X = animationDataJson.Repeat_Offset_X;
                        list.Animation_Parameter.Repeat_Offset_Y = animationDataJson.Repeat_Offset_Y;
                        list.Animation_Parameter.Layer = animationDataJson.Layer;

                        foreach (var frameJson in animationDataJson.Frames)
                        {
                            AnimationFrame NewFrame = new AnimationFrame();
                            if (!String.IsNullOrWhiteSpace(frameJson.Image))
                            {
                                string packUriString = "pack://application:,,,/Resource/AnimationImage/Time/" + AnimationKey.Time.ToString() + ".png";
                                NewFrame.ImageSource = ImageHelper.OpenBitmapImage(packUriString);
                            }
                            else
                            {
                                NewFrame.ImagePath = "";
                            }

                            NewFrame.Window_X = frameJson.X;
                            NewFrame.Window_Y = frameJson.Y;
                            NewFrame.Delay = frameJson.Delay;
                            list.Frames.Add(NewFrame);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.log_error("Error : " + e.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
            return;
        }

        /// <summary>
        /// Returns the customized animation package list from AppInfo.Path_CustomizeConfig, or an
        /// empty list when the file is missing or reading fails. A file whose JSON is the literal
        /// null makes this return null instead.
        /// </summary>
        public static List<CustomizeAnimationPackage> LoadCustomizeConfig()
        {
            List<CustomizeAnimationPackage> config = new List<CustomizeAnimationPackage>();
            try
            {
                string customizeConfigPath = AppInfo.Path_CustomizeConfig;
                if (File.Exists(customizeConfigPath))
                {
                    config = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CustomizeAnimationPackage>>(File.ReadAllText(customizeConfigPath));
                }
                else
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "File not exit.({0})", customizeConfigPath);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return config;
        }

        /// <summary>
        /// Loads dialog content from the culture-dependent path. Base64 text is DES-decrypted with
        /// AppInfo.Decrypt_Key before parsing, other text is parsed as plain JSON, and a missing
        /// file or any error returns a new empty package.
        /// </summary>
        public static DialogContentPackage LoadDialogContentConfig()
        {
            DialogContentPackage dialogContentPackage = new DialogContentPackage();
            try
            {
                string ConfigPath = DialogContentConfigPath;
                if (File.Exists(ConfigPath))
                {
                    string text = System.IO.File.ReadAllText(ConfigPath);
                    // A decryption or parse failure on Base64 text is not retried as plain JSON;
                    // it goes to the catch and the empty package is returned.
                    if (text.isBase64())
                    {
                        dialogContentPackage = Newtonsoft.Json.JsonConvert.DeserializeObject<DialogContentPackage>(EncryptHelper.DecryptByDES(text, AppInfo.Decrypt_Key));
                    }
                    else
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "File is not Base64, try read file directly.({0})", ConfigPath);
                        dialogContentPackage = Newtonsoft.Json.JsonConvert.DeserializeObject<DialogContentPackage>(File.ReadAllText(ConfigPath));
                    }
                }
                else
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "File not exit.({0})", ConfigPath);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return dialogContentPackage;
        }

        /// <summary>
        /// Serializes one dialog item as indented JSON and overwrites savePath; a null item, or any
        /// write error, is logged and nothing is written.
        /// </summary>
        public static void WriteDialogContentItem(
          DialogContentItem dialogContentItem,
          string savePath)
        {
            try
            {
                string text = Newtonsoft.Json.JsonConvert.SerializeObject(dialogContentItem, Formatting.Indented);
                if (string.IsNullOrWhiteSpace(text) || dialogContentItem == null)
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Error : dialogContentItem is null or SerializeObject IsNullOrWhiteSpace : {0}", text);
                }
                else
                {
                    File.WriteAllText(savePath, text);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Resolved once and then cached, so a culture change later in the process does not change
        /// the path returned.
        /// </summary>
        public static string DialogContentConfigPath
        {
            get
            {
                if (String.IsNullOrEmpty(_DialogContentConfigPath))
                {
                    _DialogContentConfigPath = GetDialogContentConfigPath();
                }
                return _DialogContentConfigPath;
            }
        }
        /// <summary>
        /// Maps the current culture to a dialog config path. "zh" plus "cn" (any case) picks zh_cn,
        /// other "zh" cultures such as zh-TW pick zh_tw, and everything else, for example ja-JP,
        /// picks en. The default path is kept when the chosen file does not exist.
        /// </summary>
        private static string GetDialogContentConfigPath()
        {
            string path = AppInfo.Path_DialogContentConfig_Default;
            try
            {
                string path2 = "";
                string CurrentCulture = MultiLanguageHelper.CurrentCulture;
                if (CurrentCulture.Contains("zh") || CurrentCulture.Contains("ZH"))
                {
                    if (CurrentCulture.Contains("cn") || CurrentCulture.Contains("CN"))
                    {
                        path2 = AppInfo.Path_DialogContentConfig_zh_cn;
                    }
                    else
                    {
                        path2 = AppInfo.Path_DialogContentConfig_zh_tw;
                    }
                }
                else
                {
                    path2 = AppInfo.Path_DialogContentConfig_en;
                }
                if (File.Exists(path2))
                {
                    path = path2;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
            return path;
        }

        /// <summary>
        /// Builds frames from the embedded config whose resource name ends with
        /// "StaticImage.Config.json". Every frame shows the file named by parameter inside
        /// AppInfo.BaseDir/FolderName_StaticImage, with positions and delays taken from that
        /// config.
        /// </summary>
        private static void LoadStaticImageToAnimation(string parameter, Animation_Data list)
        {
            try
            {
                Assembly myAssembly = Assembly.GetExecutingAssembly();
                string ResourceName = myAssembly.GetManifestResourceNames().Single(str => str.EndsWith("StaticImage.Config.json"));

                using (Stream memStm = myAssembly.GetManifestResourceStream(ResourceName))
                {
                    using (StreamReader reader = new StreamReader(memStm))
                    {
                        Animation_Data_Json animationDataJson = Newtonsoft.Json.JsonConvert.DeserializeObject<Animation_Data_Json>(reader.ReadToEnd());

                        list.Animation_Parameter.MaxSize_H = animationDataJson.MaxSize_H;
                        list.Animation_Parameter.MaxSize_W = animationDataJson.MaxSize_W;
                        list.Animation_Parameter.Repeat_Offset_X = animationDataJson.Repeat_Offset_X;
                        list.Animation_Parameter.Repeat_Offset_Y = animationDataJson.Repeat_Offset_Y;
                        list.Animation_Parameter.Layer = animationDataJson.Layer;

                        foreach (var frameJson in animationDataJson.Frames)
                        {
                            AnimationFrame NewFrame = new AnimationFrame();
                            // The same path is combined for every frame, so each frame loads the
                            // same file again through OpenBitmapImage.
                            string Master_Path = Path.Combine(AppInfo.BaseDir, AppInfo.FolderName_StaticImage, parameter);
                            if (!String.IsNullOrWhiteSpace(Master_Path))
                            {
                                NewFrame.ImageSource = ImageHelper.OpenBitmapImage(Master_Path);
                            }
                            else
                            {
                                NewFrame.ImagePath = "";
                            }

                            NewFrame.Window_X = frameJson.X;
                            NewFrame.Window_Y = frameJson.Y;
                            NewFrame.Delay = frameJson.Delay;
                            list.Frames.Add(NewFrame);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.log_error("Error : " + e.ToString(), 0, MethodInfo.GetCurrentMethod());
            }
            return;
        }
    }


    /// <summary>
    /// Log level codes are distinct powers of two so they can be combined as bit flags; ALL_LOG is
    /// -1, whose two's-complement form has every bit set and so matches every level.
    /// </summary>
    internal class LogType
    {
        public const int ERROR_LOG = 0x01;
        public const int WARNING_LOG = 0x02;
        public const int INFO_LOG = 0x04;
        public const int TRACE_LOG = 0x08;
        public const int DEBUG_LOG = 0x10;
        public const int FATAL_LOG = 0x20;
        public const int VERBOSE_LOG = 0x40;
        public const int ALL_LOG = -1;
    }

    /// <summary>
    /// Process-wide logging state held in static fields: an init flag, a flag word, a lock object
    /// for serializing access, the open log stream and writer, and the module name, log directory
    /// and log file path strings.
    /// </summary>
    internal static class GlobalVariable
    {
        public static bool gInit = false;
        public static int gFlag = 0;
        public static object gLogLock = new object();
        public static FileStream gLogStream = null;
        public static StreamWriter gLogWriter = null;
        public static String gModuleName = System.String.Empty;
        public static String gLogDir = System.String.Empty;
        public static String gLogFilePath = System.String.Empty;
    }
}
