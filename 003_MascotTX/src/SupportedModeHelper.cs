/*
 * Reports whether the animation DLLs needed for optional character features are present under
 * AppInfo.BaseDir and properly signed. Each feature has a static property that runs its check
 * method on first read. The check builds a list of paths with AnimationGroup.GetAnimationPath and
 * hands it to DllCheck. DllCheck passes only if every file exists and
 * CertificatesHelper.IsSignLegal accepts it against the certificate name list in AppInfo. A check
 * that finishes without an exception stores its answer and sets its isInit flag, so later reads
 * return the stored value. The public check methods can also be called directly to run the test
 * again.
 */
using System.Collections.Generic;
using System.IO;
using SetupLibrary;

namespace Mascot_TX
{
    public class SupportedModeHelper
    {
        /// <summary>
        /// 檢查是否支援極簡模式
        /// </summary>
        private static bool _isSupport_SimpleMode;

        /// <summary>
        /// Set only after a check finishes without an exception. While it is false, each read of
        /// the property runs the check again.
        /// </summary>
        private static bool _isSupport_SimpleMode_isInit;

        /// <summary>
        /// 檢查是否支援極簡模式(飛機)
        /// </summary>
        private static bool _isSupport_SimpleMode_Info;

        /// <summary>
        /// Pairs with _isSupport_SimpleMode_Info in the same way as the flag above.
        /// </summary>
        private static bool _isSupport_SimpleMode_Info_isInit;

        /// <summary>
        /// 檢查是否支援四向移動
        /// </summary>
        private static bool _isSupport_WalkAround;

        /// <summary>
        /// Pairs with _isSupport_WalkAround.
        /// </summary>
        private static bool _isSupport_WalkAround_isInit;

        /// <summary>
        /// Cached answer filled by LongPressModeCheck.
        /// </summary>
        private static bool _isSupport_LongPress;

        /// <summary>
        /// Pairs with _isSupport_LongPress.
        /// </summary>
        private static bool _isSupport_LongPress_isInit;

        /// <summary>
        /// 檢查是否支援角色的動作反應
        /// </summary>
        private static bool _isSupport_WalkAroundInteractive;

        /// <summary>
        /// Pairs with _isSupport_WalkAroundInteractive.
        /// </summary>
        private static bool _isSupport_WalkAroundInteractive_isInit;

        /// <summary>
        /// 檢查當前 Dll 是否支援極簡模式
        /// </summary>
        public static bool isSupport_SimpleMode
        {
            // Returns the cache once initialized. Otherwise it runs the file and signature check,
            // so reads keep touching the disk until one check completes without an exception.
            get
            {
                if (_isSupport_SimpleMode_isInit)
                    return _isSupport_SimpleMode;
                else
                    return SimpleModeCheck();
            }
            set { }
        }

        /// <summary>
        /// Runs the check even when a cached answer exists and overwrites it, so calling it
        /// refreshes what the property returns.
        /// </summary>
        public static bool SimpleModeCheck()
        {
            try
            {
                // Six files must pass, all in the Character layer with third argument 0. These are
                // Minimized and Minimized_Revert with the "Role" and "Effect" variants, and
                // Minimized_Simple and Minimized_Simple_Revert with the "Icon" variant.
                _isSupport_SimpleMode = DllCheck(new List<string>() {
                    AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Minimized, 0), ImageType.dll, AppInfo.BaseDir, "Role"),
                    AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Minimized, 0), ImageType.dll, AppInfo.BaseDir, "Effect"),
                    AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Minimized_Simple, 0), ImageType.dll, AppInfo.BaseDir, "Icon"),
                    AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Minimized_Revert, 0), ImageType.dll, AppInfo.BaseDir, "Role"),
                    AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Minimized_Revert, 0), ImageType.dll, AppInfo.BaseDir, "Effect"),
                    AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Minimized_Simple_Revert, 0), ImageType.dll, AppInfo.BaseDir, "Icon")});

                // A false from DllCheck is cached just like true. DllCheck handles its own errors
                // and returns normally.
                _isSupport_SimpleMode_isInit = true;
            }
            catch (System.Exception ex)
            {
                // Reached when building the path list throws. The answer becomes false and the
                // flag stays unset, so the next property read retries the whole check.
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
                _isSupport_SimpleMode = false;
                _isSupport_SimpleMode_isInit = false;
            }

            return _isSupport_SimpleMode;
        }

        /// <summary>
        /// 檢查當前 Dll 是否支援極簡模式(飛機)
        /// </summary>
        public static bool isSupport_SimpleMode_Info
        {
            get
            {
                if (_isSupport_SimpleMode_Info_isInit)
                    return _isSupport_SimpleMode_Info;
                else
                    return SimpleMode_InfoCheck();
            }
            set { }
        }

        public static bool SimpleMode_InfoCheck()
        {
            try
            {
                // Two files, both with an empty last argument: Simple_Info and Simple_Info_Revert.
                _isSupport_SimpleMode_Info = DllCheck(new List<string>() {
                    AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Simple_Info, 0), ImageType.dll, AppInfo.BaseDir, ""),
                    AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Simple_Info_Revert, 0), ImageType.dll, AppInfo.BaseDir, "")});

                // From here on the property returns this answer without checking again.
                _isSupport_SimpleMode_Info_isInit = true;
            }
            catch (System.Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
                _isSupport_SimpleMode_Info = false;
                _isSupport_SimpleMode_Info_isInit = false;
            }

            return _isSupport_SimpleMode_Info;
        }

        /// <summary>
        /// 檢查當前 Dll 是否支援四向移動
        /// </summary>
        public static bool isSupport_WalkAround
        {
            get
            {
                if (_isSupport_WalkAround_isInit)
                    return _isSupport_WalkAround;
                else
                    return WalkAroundModeCheck();
            }
            set { }
        }

        public static bool WalkAroundModeCheck()
        {
            try
            {
                // Eight files, one per WalkAround tag: Up, RU, Right, RD, Down, LD, Left and LU.
                _isSupport_WalkAround = DllCheck(new List<string>() {
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WalkAround_Up, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WalkAround_RU, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WalkAround_Right, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WalkAround_RD, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WalkAround_Down, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WalkAround_LD, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WalkAround_Left, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WalkAround_LU, 0), ImageType.dll, AppInfo.BaseDir, "")});

                _isSupport_WalkAround_isInit = true;
            }
            catch (System.Exception ex)
            {
                // As in the other checks, the flag stays unset so a later read retries.
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
                _isSupport_WalkAround = false;
                _isSupport_WalkAround_isInit = false;
            }

            return _isSupport_WalkAround;
        }

        /// <summary>
        /// 檢查當前 Dll 是否支援支援角色走動時長按移動及跑走
        /// </summary>
        public static bool isSupport_LongPress
        {
            get
            {
                if (_isSupport_LongPress_isInit)
                    return _isSupport_LongPress;
                else
                    return LongPressModeCheck();
            }
            set { }
        }
        public static bool LongPressModeCheck()
        {
            try
            {
                // Checks the four WalkAround tags Up, Down, Left and Right with the same arguments
                // WalkAroundModeCheck uses. Their four paths are among its eight, so if that check
                // passes for a set of files, this one passes too.
                _isSupport_LongPress = DllCheck(new List<string>() {
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WalkAround_Up, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WalkAround_Down, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WalkAround_Left, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.WalkAround_Right, 0), ImageType.dll, AppInfo.BaseDir, "")});

                _isSupport_LongPress_isInit = true;
            }
            catch (System.Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
                _isSupport_LongPress = false;
                _isSupport_LongPress_isInit = false;
            }

            return _isSupport_LongPress;
        }

        /// <summary>
        /// 檢查當前 Dll 是否支援角色的動作反應
        /// </summary>
        public static bool isSupport_WalkAroundInteractive
        {
            get
            {
                if (_isSupport_WalkAroundInteractive_isInit)
                    return _isSupport_WalkAroundInteractive;
                else
                    return WalkAroundInteractiveModeCheck();
            }
            set { }
        }

        public static bool WalkAroundInteractiveModeCheck()
        {
            try
            {
                // Six files: FallOver, LookBack and PattingHead, each with an _L and an _R tag.
                _isSupport_WalkAroundInteractive = DllCheck(new List<string>() {
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.FallOver_L, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.FallOver_R, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.LookBack_L, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.LookBack_R, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.PattingHead_L, 0), ImageType.dll, AppInfo.BaseDir, ""),
                     AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.PattingHead_R, 0), ImageType.dll, AppInfo.BaseDir, "")});

                _isSupport_WalkAroundInteractive_isInit = true;
            }
            catch (System.Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
                _isSupport_WalkAroundInteractive = false;
                _isSupport_WalkAroundInteractive_isInit = false;
            }

            return _isSupport_WalkAroundInteractive;
        }

        /// <summary>
        /// 檢查需求 Dll 是否存在，以及是否通過簽章驗證
        /// </summary>
        /// <param name="dllList"></param>
        /// <returns></returns>
        public static bool DllCheck(List<string> dllList)
        {
            // Starts true, so an empty list passes.
            bool result = true;

            try
            {
                // Stops at the first failing path. For example, if the second of six paths is
                // missing, the remaining four are never tested.
                foreach (var item in dllList)
                {
                    // A missing file fails the whole check without calling IsSignLegal.
                    if (File.Exists(item))
                    {
                        // An existing file still fails unless its signature is accepted against
                        // AppInfo's certificate name list.
                        if (!CertificatesHelper.IsSignLegal(item, AppInfo.CN_BRIVERIA_List))
                        {
                            result = false;
                            break;
                        }
                    }
                    else
                    {
                        result = false;
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the existence or signature test counts as failure, so callers
                // get false rather than an exception.
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
                result = false;
            }

            return result;
        }
    }
}
