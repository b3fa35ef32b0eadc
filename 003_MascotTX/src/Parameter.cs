/*
 * Holds the mascot's tuning values as static members: walk distances and probabilities, event
 * animations paired with localized dialog lines, and per-direction movement settings. Dialog items
 * are built once during type initialization by TryGetDialogContentItem, which copies a base
 * EventParameter or DialogContentItem and attaches translated text shown over a frame range.
 * Static fields initialize in the order they are written, so each base item and each list ending
 * in 2020 must stay above the members that use it. Until Parameter_Init runs, the start animation
 * and every direction use their default settings; Parameter_Init can then switch to the dialog
 * start animation and the faster horizontal movement, depending on the installed character dll
 * versions.
 */
using System;
using System.Collections.Generic;

namespace Mascot_TX
{
    class Parameter
    {
        #region Advance Behavior and Animation

        public static readonly int WalkAround_minDistance = 300;
        /// <summary>
        /// 1.0 / 3 forces floating-point division; writing 1 / 3 would give the integer 0.
        /// </summary>
        public static readonly double WalkAround_minDistance_Ratio = 1.0 / 3;
        public static readonly int CollisionValue_HitTheWall_Width = 110;
        public static readonly int AnimationLevel_SimpleMode = AppInfo.AnimationLevel_3;
        public static readonly int AnimationLevel_SimpleMode_Info = AppInfo.AnimationLevel_3;
        public static readonly int WalkAround_MaxDistance_Probability = 75;
        public static readonly int WalkAround_ChangeToStand_ReachTarget_Probability = 10;
        public static readonly int WalkAround_ChangeToSit_ReachTarget_Probability = 20;

        #region Advance Behavior and Animation Parameters

        /// <summary>
        /// Base start animation, used as-is unless Parameter_Init_UI finds a newer Appear dll; it
        /// must stay above EventAnimation_Start_Dialog, because a null base there would make
        /// TryGetDialogContentItem log an error and return an item with nothing copied.
        /// </summary>
        public static readonly DialogContentItem EventAnimation_Start_Default = new DialogContentItem(AnimationTag_Action.Appear) { Repeat_Count_Max = 0, Repeat_Count_min = 0, Level = AppInfo.AnimationLevel_5, TimeOut = 60000 };
        /// <summary>
        /// A clone of the default carrying the localized appear text from frame 37, with endFrame
        /// left at its default of -1.
        /// </summary>
        public static readonly DialogContentItem EventAnimation_Start_Dialog = TryGetDialogContentItem("String_DialogBlock_Appear", EventAnimation_Start_Default, 37);
        /// <summary>
        /// The Disappear animation at level 5; no dialog item is built from it.
        /// </summary>
        public static readonly EventParameter EventAnimation_End = new EventParameter() { Level = AppInfo.AnimationLevel_5, AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Disappear, 0) };

        /// <summary>
        /// ExpireTime is computed once, when the type initializes, so it is a fixed instant one
        /// minute after that; TimeOut 60000 matches it when read as milliseconds, a pairing
        /// repeated below (5 * 1000 with five seconds, 10 * 1000 with ten).
        /// </summary>
        public static readonly EventParameter EventAnimation_FullPower = new EventParameter() { Repeat_Count = 1, AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.FullPower, 0), Level = AppInfo.AnimationLevel_2, TimeOut = 60000, ExpireTime = DateTime.Now.AddMinutes(1) };
        /// <summary>
        /// Text for the full-power event is shown over frames 16 to 62 of a clone, so the
        /// EventParameter above gets no text itself.
        /// </summary>
        public static readonly DialogContentItem EventAnimation_FullPower_Dialog = TryGetDialogContentItem("String_DialogBlock_FullPower", EventAnimation_FullPower, 16, 62);

        /// <summary>
        /// Low-power text spans frames 15 to 54 and otherwise mirrors the full-power event.
        /// </summary>
        public static readonly EventParameter EventAnimation_LowPower = new EventParameter() { Repeat_Count = 1, AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.LowPower, 0), Level = AppInfo.AnimationLevel_2, TimeOut = 60000, ExpireTime = DateTime.Now.AddMinutes(1) };
        public static readonly DialogContentItem EventAnimation_LowPower_Dialog = TryGetDialogContentItem("String_DialogBlock_LowPower", EventAnimation_LowPower, 15, 54);

        /// <summary>
        /// Charging plays once at level 2 with a five-second timeout and expiry; its text shows
        /// from frame 1 to 50.
        /// </summary>
        public static readonly EventParameter EventAnimation_Charging = new EventParameter() { Repeat_Count = 1, AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Charging, 0), Level = AppInfo.AnimationLevel_2, TimeOut = 5 * 1000, ExpireTime = DateTime.Now.AddSeconds(5) };
        public static readonly DialogContentItem EventAnimation_Charging_Dialog = TryGetDialogContentItem("String_DialogBlock_Charging", EventAnimation_Charging, 1, 50);

        /// <summary>
        /// The fan-speed event reuses the Hot animation and repeats it twice, with text on frames 1
        /// to 24.
        /// </summary>
        public static readonly EventParameter EventAnimation_FanSpeed = new EventParameter() { Repeat_Count = 2, AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Hot, 0), Level = AppInfo.AnimationLevel_2, TimeOut = 10 * 1000, ExpireTime = DateTime.Now.AddSeconds(10) };
        public static readonly DialogContentItem EventAnimation_FanSpeed_Dialog = TryGetDialogContentItem("String_DialogBlock_FanSpeed", EventAnimation_FanSpeed, 1, 24);

        /// <summary>
        /// The alarm repeats 80 times at level 3, and its text starts at frame 13.
        /// </summary>
        public static readonly EventParameter EventAnimation_Alarm = new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Alarm, 0), Repeat_Count = 80, Level = AppInfo.AnimationLevel_3, TimeOut = 10 * 1000, ExpireTime = DateTime.Now.AddSeconds(10) };
        // 动作文本框设置 "-1"代表呈现最后一帧
        public static readonly DialogContentItem EventAnimation_Alarm_Dialog = TryGetDialogContentItem("String_DialogBlock_Alarm", EventAnimation_Alarm, 13);

        /// <summary>
        /// No Repeat_Count is set, so the EventParameter default applies.
        /// </summary>
        public static readonly EventParameter EventAnimation_Play = new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Play, 0), Level = AppInfo.AnimationLevel_2, TimeOut = 10 * 1000, ExpireTime = DateTime.Now.AddSeconds(10) };
        // 动作文本框设置 "3-41"代表呈现 Animation的3-41帧
        public static readonly DialogContentItem EventAnimation_Play_Dialog_1 = TryGetDialogContentItem("String_DialogBlock_Play_1", EventAnimation_Play, 3, 41);
        /// <summary>
        /// The three Play dialogs share one base and the frame range 3 to 41, but each is built
        /// from its own clone with a different text key; EventAnimation_Play_List collects them.
        /// </summary>
        public static readonly DialogContentItem EventAnimation_Play_Dialog_2 = TryGetDialogContentItem("String_DialogBlock_Play_2", EventAnimation_Play, 3, 41);
        public static readonly DialogContentItem EventAnimation_Play_Dialog_3 = TryGetDialogContentItem("String_DialogBlock_Play_3", EventAnimation_Play, 3, 41);

        /// <summary>
        /// The hourly chime. MainWindowViewModel plays it as a dialog item whose Time is the hour
        /// (0-23), which picks the picture of the "Time" layer.
        /// </summary>
        public static readonly EventParameter EventAnimation_OClock = new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.OClock, 0), Level = AppInfo.AnimationLevel_2, TimeOut = 10 * 1000, ExpireTime = DateTime.Now.AddSeconds(10) };

        /// <summary>
        /// Ramen repeats between 3 and 5 times and gets no text; the single-repeat copy below is
        /// the base for both Ramen dialogs.
        /// </summary>
        public static readonly DialogContentItem EventAnimation_Ramen = new DialogContentItem(AnimationTag_Action.Ramen) { Repeat_Count_Max = 5, Repeat_Count_min = 3 };

        public static readonly DialogContentItem EventAnimation_Ramen_1 = new DialogContentItem(AnimationTag_Action.Ramen) { Repeat_Count_Max = 1, Repeat_Count_min = 1 };
        // 动作文本框设置 "3-20"或"25-50"代表呈现 Animation的3-20或25-50帧
        public static readonly DialogContentItem EventAnimation_Ramen_Dialog_1 = TryGetDialogContentItem("String_DialogBlock_Ramen_1", EventAnimation_Ramen_1, 3, 20);
        /// <summary>
        /// The second Ramen line uses frames 25 to 50 of the same one-repeat base, so the two lines
        /// cover different parts of the animation.
        /// </summary>
        public static readonly DialogContentItem EventAnimation_Ramen_Dialog_2 = TryGetDialogContentItem("String_DialogBlock_Ramen_2", EventAnimation_Ramen_1, 25, 50);

        /// <summary>
        /// Hitting the left wall plays at level 5 with no timeout or expiry set here; left and
        /// right use the same text key and differ only in the animation tag.
        /// </summary>
        public static readonly EventParameter EventAnimation_HitTheWall_Left = new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.HitTheWall_Left, 0), Level = AppInfo.AnimationLevel_5 };
        // 动作文本框设置 "6-26"代表呈现 Animation的6-26帧
        public static readonly DialogContentItem EventAnimation_HitTheWall_Left_Dialog = TryGetDialogContentItem("String_DialogBlock_HitTheWall", EventAnimation_HitTheWall_Left, 6, 26);

        public static readonly EventParameter EventAnimation_HitTheWall_Right = new EventParameter() { AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.HitTheWall_Right, 0), Level = AppInfo.AnimationLevel_5 };
        // 动作文本框设置 "6-26"代表呈现 Animation的6-26帧
        public static readonly DialogContentItem EventAnimation_HitTheWall_Right_Dialog = TryGetDialogContentItem("String_DialogBlock_HitTheWall", EventAnimation_HitTheWall_Right, 6, 26);

        /// <summary>
        /// The sit interaction plays once at level 3, with its text on frames 9 to 44.
        /// </summary>
        public static readonly DialogContentItem EventAnimation_MouseLeftInteractive_Sit = new DialogContentItem(AnimationTag_Action.Sit_Interactive) { Repeat_Count_Max = 1, Repeat_Count_min = 1, Level = AppInfo.AnimationLevel_3 };
        // 动作文本框设置 "9-44"代表呈现 Animation的9-44帧
        public static readonly DialogContentItem EventAnimation_MouseLeftInteractive_Sit_Dialog = TryGetDialogContentItem("String_DialogBlock_Sit_Interactive", EventAnimation_MouseLeftInteractive_Sit, 9, 44);

        /// <summary>
        /// The Bow and Cute items repeat 0 times, and their dialogs pass only startFrame 0, so the
        /// text runs from the first frame to the last.
        /// </summary>
        public static readonly DialogContentItem EventAnimation_MouseLeftInteractive_Stand_Bow = new DialogContentItem(AnimationTag_Action.Bow) { Repeat_Count_Max = 0, Repeat_Count_min = 0, Level = AppInfo.AnimationLevel_3 };
        public static readonly DialogContentItem EventAnimation_MouseLeftInteractive_Stand_Bow_Dialog = TryGetDialogContentItem("String_DialogBlock_Stand_Bow", EventAnimation_MouseLeftInteractive_Stand_Bow, 0);

        public static readonly DialogContentItem EventAnimation_MouseLeftInteractive_Stand_Cute = new DialogContentItem(AnimationTag_Action.Cute) { Repeat_Count_Max = 0, Repeat_Count_min = 0, Level = AppInfo.AnimationLevel_3 };
        public static readonly DialogContentItem EventAnimation_MouseLeftInteractive_Stand_Cute_Dialog_1 = TryGetDialogContentItem("String_DialogBlock_Stand_Cute_Dialog_1", EventAnimation_MouseLeftInteractive_Stand_Cute, 0);
        public static readonly DialogContentItem EventAnimation_MouseLeftInteractive_Stand_Cute_Dialog_2 = TryGetDialogContentItem("String_DialogBlock_Stand_Cute_Dialog_2", EventAnimation_MouseLeftInteractive_Stand_Cute, 0);
        #endregion
        #endregion
        #region Directions Parameter
        // the 2020 version parameters combined with new movement is too fast, after 2.2.9, new Parameter will apply
        private static readonly Parameter.DirectionControlParameter Direction_X_2020 = new Parameter.DirectionControlParameter()
        {
            Distance_Level_1 = 4,
            Distance_Level_2 = 12,
            FrameDelay_Level_1 = 126,
            FrameDelay_Level_2 = 84,
            RepeatTimes = 100000,
            MoveDelay = 20
        };
        // 2021-09-20  transfer a new version (2.2.9) with a new movement moving left and right faster, so the new parameter initialized to apply to the movement.
        private static readonly Parameter.DirectionControlParameter Direction_X_2021 = new Parameter.DirectionControlParameter()
        {
            Distance_Level_1 = 6,
            Distance_Level_2 = 10,
            FrameDelay_Level_1 = 63,
            FrameDelay_Level_2 = 42,
            RepeatTimes = 100000,
            MoveDelay = 30
        };


        // The vertical movement does not change just yet.
        private static readonly Parameter.DirectionControlParameter Direction_Y_2020 = new Parameter.DirectionControlParameter()
        {
            Distance_Level_1 = 4,
            Distance_Level_2 = 12,
            FrameDelay_Level_1 = 126,
            FrameDelay_Level_2 = 84,
            RepeatTimes = 100000,
            MoveDelay = 20
        };

        /// <summary>
        /// Each direction list holds one MoveParameters whose first two values follow the direction
        /// in the name (negative second value for up, negative first value for left); diagonal
        /// entries step 4 on both axes, and only the pure left and right entries use 126 where the
        /// others use 84.
        /// </summary>
        private static readonly List<MoveParameters> WalkAround_MoveParameters_Up_2020 = new List<MoveParameters>() 
        {
            new MoveParameters(0, -4, 84, 20) 
        };
        private static readonly List<MoveParameters> WalkAround_MoveParameters_RU_2020 = new List<MoveParameters>()
        {
            new MoveParameters(4, -4, 84, 20) 
        };
        private static readonly List<MoveParameters> WalkAround_MoveParameters_Right_2020 = new List<MoveParameters>()
        {
            new MoveParameters(4, 0, 126, 20) 
        };
        private static readonly List<MoveParameters> WalkAround_MoveParameters_RD_2020 = new List<MoveParameters>()
        {
            new MoveParameters(4, 4, 84, 20) 
        };
        private static readonly List<MoveParameters> WalkAround_MoveParameters_Down_2020 = new List<MoveParameters>()
        {
            new MoveParameters(0, 4, 84, 20) 
        };
        private static readonly List<MoveParameters> WalkAround_MoveParameters_LD_2020 = new List<MoveParameters>()
        {
            new MoveParameters(-4, 4, 84, 20) 
        };
        private static readonly List<MoveParameters> WalkAround_MoveParameters_Left_2020 = new List<MoveParameters>()
        {
            new MoveParameters(-4, 0, 126, 20) 
        };
        private static readonly List<MoveParameters> WalkAround_MoveParameters_LU_2020 = new List<MoveParameters>()
        {
            new MoveParameters(-4, -4, 84, 20) 
        };
        private static readonly List<MoveParameters> WalkAround_MoveParameters_Right_2021 = new List<MoveParameters>()
        {
            new MoveParameters(6, 0, 0, 30)
        };
        private static readonly List<MoveParameters> WalkAround_MoveParameters_Left_2021 = new List<MoveParameters>()
        {
            new MoveParameters(-6, 0, 0, 30)
        };

        /// <summary>
        /// Starts as the default start animation; Parameter_Init_UI may replace it with the dialog
        /// version.
        /// </summary>
        public static DialogContentItem EventAnimation_Start { get; private set; } = EventAnimation_Start_Default;

        /// <summary>
        /// Left and right begin on Direction_X_2020, and DirectionParameterCheck may switch either
        /// one to Direction_X_2021, which halves both frame delays (126 to 63, 84 to 42), raises
        /// MoveDelay from 20 to 30 and changes the distance levels from 4 and 12 to 6 and 10; up
        /// and down are never reassigned.
        /// </summary>
        public static Parameter.DirectionControlParameter Direction_Left { get; private set; } = Direction_X_2020;
        public static Parameter.DirectionControlParameter Direction_Right { get; private set; } = Direction_X_2020;
        public static Parameter.DirectionControlParameter Direction_Up { get; private set; } = Direction_Y_2020;
        public static Parameter.DirectionControlParameter Direction_Down { get; private set; } = Direction_Y_2020;

        /// <summary>
        /// Move parameters when the character is walking around
        /// </summary>
        public static Dictionary<AnimationTag_Action, List<MoveParameters>> WalkAround_MoveParametersList { get; private set; } = new Dictionary<AnimationTag_Action, List<MoveParameters>>()
        {
            { AnimationTag_Action.WalkAround_Up, WalkAround_MoveParameters_Up_2020 },
            { AnimationTag_Action.WalkAround_RU, WalkAround_MoveParameters_RU_2020 },
            { AnimationTag_Action.WalkAround_Right, WalkAround_MoveParameters_Right_2020 },
            { AnimationTag_Action.WalkAround_Right_Run, WalkAround_MoveParameters_Right_2020 },
            { AnimationTag_Action.WalkAround_RD, WalkAround_MoveParameters_RD_2020 },
            { AnimationTag_Action.WalkAround_Down, WalkAround_MoveParameters_Down_2020 },
            { AnimationTag_Action.WalkAround_LD, WalkAround_MoveParameters_LD_2020 },
            { AnimationTag_Action.WalkAround_Left, WalkAround_MoveParameters_Left_2020 },
            { AnimationTag_Action.WalkAround_Left_Run, WalkAround_MoveParameters_Left_2020 },
            { AnimationTag_Action.WalkAround_LU, WalkAround_MoveParameters_LU_2020 }
        };

        /// <summary>
        /// The first entry is the plain Cute animation, with no text added here, followed by the
        /// two Cute dialogs.
        /// </summary>
        public static List<DialogContentItem> EventAnimation_MouseLeftInteractive_Stand_Cute_List { get; private set; } = new List<DialogContentItem>() { EventAnimation_MouseLeftInteractive_Stand_Cute, EventAnimation_MouseLeftInteractive_Stand_Cute_Dialog_1, EventAnimation_MouseLeftInteractive_Stand_Cute_Dialog_2 };

        public static List<DialogContentItem> EventAnimation_Play_List { get; private set; } = new List<DialogContentItem>() { EventAnimation_Play_Dialog_1, EventAnimation_Play_Dialog_2, EventAnimation_Play_Dialog_3 };

        /// <summary>
        /// The two Ramen dialogs, covering frames 3 to 20 and 25 to 50 of the one-repeat Ramen.
        /// </summary>
        public static List<DialogContentItem> EventAnimation_Ramen_List { get; private set; } = new List<DialogContentItem>() { EventAnimation_Ramen_Dialog_1, EventAnimation_Ramen_Dialog_2 };
        #endregion

        /// <summary>
        /// Initialize parameters
        /// </summary>
        public static void Parameter_Init()
        {
            // DirectionParameterCheck and Parameter_Init_UI each catch and log their own
            // exceptions, so a failure in one does not stop the other from running.
            try
            {
                // 2021-09-20 transfer a new version (2.2.9) with a new movement moving left and right faster, so the new parameters initialized to apply to the movement.
                DirectionParameterCheck();

                Parameter_Init_UI();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Initialize the parameters of displayed information
        /// </summary>
        public static void Parameter_Init_UI()
        {
            try
            {
                //Determine the version of Character dll .
                if (new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Appear), ImageType.dll, AppInfo.BaseDir)).FileVersion) > new Version(2, 2, 0, 0))
                {
                    EventAnimation_Start = EventAnimation_Start_Dialog;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Parameters when changing the direction.
        /// Version 2.2.9 and later change to new direction parameters，to solve the problem that left and right movements are too fast
        /// </summary>
        private static void DirectionParameterCheck()
        {
            try
            {
                //Determine the version of Character dll whether OK .
                if (new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Walk_Left), ImageType.dll, AppInfo.BaseDir)).FileVersion) >= new Version(2, 2, 9, 0))
                {
                    Direction_Left = Direction_X_2021;
                    // The dictionary is changed in place, and the walk and run tags are both
                    // pointed at the same new list, just as they shared the older list.
                    WalkAround_MoveParametersList[AnimationTag_Action.WalkAround_Left] = WalkAround_MoveParameters_Left_2021;
                    WalkAround_MoveParametersList[AnimationTag_Action.WalkAround_Left_Run] = WalkAround_MoveParameters_Left_2021;
                }
                //Determine the version of Character dll whether OK .
                if (new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(AnimationGroup.GetAnimationPath(new AnimationGroup(AnimationLayer.Character, AnimationTag_Action.Walk_Right), ImageType.dll, AppInfo.BaseDir)).FileVersion) >= new Version(2, 2, 9, 0))
                {
                    Direction_Right = Direction_X_2021;
                    WalkAround_MoveParametersList[AnimationTag_Action.WalkAround_Right] = WalkAround_MoveParameters_Right_2021;
                    WalkAround_MoveParametersList[AnimationTag_Action.WalkAround_Right_Run] = WalkAround_MoveParameters_Right_2021;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Builds a dialog item from a copy of AnimationPar plus localized text for keyList. Types
        /// are matched by exact GetType equality, so a subclass of either expected type only gets
        /// an error logged. A single string key gets startFrame, endFrame and
        /// dialogContentTextSetting; a List&lt;string&gt; ignores all three. Keys whose text is
        /// null or empty are skipped. A null argument throws inside the try block, the error is
        /// logged, and whatever item has been built so far is returned.
        /// </summary>
        public static DialogContentItem TryGetDialogContentItem(Object keyList, Object AnimationPar, int startFrame = 0, int endFrame = -1, DialogContentTextSetting dialogContentTextSetting = null) 
        {
            // Starting from an empty item means an unknown AnimationPar type still returns an
            // item, with no animation copied into it.
            DialogContentItem result = new DialogContentItem();
            try
            {
                if (AnimationPar.GetType() == typeof(EventParameter))
                {
                    // The base is cloned rather than used directly because several dialogs share
                    // one base (EventAnimation_Play serves three), and each dialog adds its own
                    // text.
                    result = new DialogContentItem(((EventParameter)AnimationPar).Clone());
                }
                else if (AnimationPar.GetType() == typeof(DialogContentItem))
                {
                    result = ((DialogContentItem)AnimationPar).Clone();
                }
                else
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Error : Wrong AnimationPar type {0}", AnimationPar.GetType().ToString());
                }
                    
                // For example, "String_DialogBlock_Alarm" with startFrame 13 adds one ContentItem
                // spanning frame 13 to -1.
                if (keyList.GetType() == typeof(String))
                {
                    String temp = MultiLanguageHelper.GetString((String)keyList);
                    if (!String.IsNullOrEmpty(temp)) {
                        result.ContentList.Add(new ContentItem(temp, dialogContentTextSetting, startFrame, endFrame));
                    }
                }
                else if (keyList.GetType() == typeof(List<string>))
                {
                    foreach(String key in (List<string>)keyList)
                    {
                        String temp = MultiLanguageHelper.GetString(key);
                        if (!String.IsNullOrEmpty(temp)) {
                            // In the list form, each text is added through the one-argument
                            // ContentItem constructor, with no frame range or text setting.
                            result.ContentList.Add(new ContentItem(temp));
                        }
                    }
                }
                else
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Error : Wrong keyList type {0}", keyList.GetType().ToString());
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return result;
        }

        #region Internal class
        /// <summary>
        /// A plain mutable holder whose instances are shared: left and right both start on the same
        /// object, as do up and down, so writing a field through one property changes the other as
        /// well.
        /// </summary>
        public class DirectionControlParameter
        {
            public int Distance_Level_1;   
            public int Distance_Level_2;
            public int FrameDelay_Level_1;
            public int FrameDelay_Level_2;
            public int RepeatTimes;
            public int MoveDelay;
        }
        #endregion
    }
}
