/*
 * Drives the character's idle behaviour with two repeating dispatcher timers. Each timer publishes
 * a random tag from GetRandomValue(1, 100) through its own read-only dependency property, and a
 * change to that property raises a matching instance event. The random-animation timer repeats
 * about every minute plus 10 to 30 seconds; the posture-change timer repeats about every five
 * minutes plus 10 to 30 seconds. Static methods build per-posture animation pools from built-in
 * defaults, dialog-content config and customized-animation config, cache them for a day and pick
 * one entry by weight. The constructor fills the cached pools before creating the timers, which
 * stay stopped until Start enables them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace Mascot_TX
{
    public class RandomAnimationHelper : DependencyObject
    {
        /// <summary>
        /// Read-only registration keeps the key private, so only this class can set the value; the
        /// default is 0. WPF calls OnRandomAnimationChanged only when the stored value actually
        /// differs, so drawing the same tag twice in a row raises no event.
        /// </summary>
        private static readonly DependencyPropertyKey RunningOnRandomAnimationPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "RunningOnRandomAnimation",
                typeof(int),
                typeof(RandomAnimationHelper),
                new FrameworkPropertyMetadata(0, OnRandomAnimationChanged));

        /// <summary>
        /// Public identifier other code uses to read or bind the tag; writing still needs the
        /// private key.
        /// </summary>
        public static readonly DependencyProperty RunningOnRandomAnimationProperty =
            RunningOnRandomAnimationPropertyKey.DependencyProperty;

        /// <summary>
        /// Same pattern for the posture-change tag: default 0, and the callback fires only on a
        /// real change of value.
        /// </summary>
        private static readonly DependencyPropertyKey RunningOnChangeAnimationTypePropertyKey =
            DependencyProperty.RegisterReadOnly(
                "RunningOnChangeAnimationType",
                typeof(int),
                typeof(RandomAnimationHelper),
                new FrameworkPropertyMetadata(0, OnChangeAnimationTypeChanged));

        public static readonly DependencyProperty RunningOnChangeAnimationTypeProperty =
            RunningOnChangeAnimationTypePropertyKey.DependencyProperty;

        #region Values

        public readonly int changeAnimationInterval_WalkAround;

        /// <summary>
        /// Built-in Sit entries; LoadRandomAnimationList places them after any Random and
        /// Random_Sit dialog-content items.
        /// </summary>
        private static readonly List<DialogContentItem> DefaultRandomAnimationList_Sit = new List<DialogContentItem>()
        {
            new DialogContentItem(AnimationTag_Action.Read),
            new DialogContentItem(AnimationTag_Action.Tea),
            new DialogContentItem(AnimationTag_Action.LaborDay_NoTitle)
        };

        /// <summary>
        /// Stand defaults used when SupportedModeHelper.isSupport_WalkAround is true; see
        /// DefaultRandomAnimationList_Stand.
        /// </summary>
        private static readonly List<DialogContentItem> _RandomAnimationList_Stand_Support_WalkAround =
            new List<DialogContentItem>
            {
                new DialogContentItem(AnimationTag_Action.Dance),
                new DialogContentItem(AnimationTag_Action.ChildrensDay_NoTitle),
                new DialogContentItem(AnimationTag_Action.LaborDay_NoTitle)
            };

        /// <summary>
        /// Stand defaults used when walk-around is not supported; they add the two stepping
        /// entries, built with a second argument of 5, ahead of the shared three.
        /// </summary>
        private static readonly List<DialogContentItem> _RandomAnimationList_Stand_NotSupport_WalkAround =
            new List<DialogContentItem>
            {
                new DialogContentItem(AnimationTag_Action.Stepping_Right, 5),
                new DialogContentItem(AnimationTag_Action.Stepping_Left, 5),
                new DialogContentItem(AnimationTag_Action.Dance),
                new DialogContentItem(AnimationTag_Action.ChildrensDay_NoTitle),
                new DialogContentItem(AnimationTag_Action.LaborDay_NoTitle)
            };

        /// <summary>
        /// Empty, so a WalkAround pool ends up holding only customized items from packages whose
        /// event type is EventType.Random.
        /// </summary>
        private static readonly List<DialogContentItem> DefaultRandomAnimationList_WalkAround = 
            new List<DialogContentItem>();
        /// <summary>
        /// Eight walk-around directions, one item each, listed clockwise starting from up.
        /// </summary>
        public static readonly List<DialogContentItem> RandomAnimationList_WalkAround_Weight =
            new List<DialogContentItem>()
            {
                new DialogContentItem(AnimationTag_Action.WalkAround_Up),
                new DialogContentItem(AnimationTag_Action.WalkAround_RU),
                new DialogContentItem(AnimationTag_Action.WalkAround_Right),
                new DialogContentItem(AnimationTag_Action.WalkAround_RD),
                new DialogContentItem(AnimationTag_Action.WalkAround_Down),
                new DialogContentItem(AnimationTag_Action.WalkAround_LD),
                new DialogContentItem(AnimationTag_Action.WalkAround_Left),
                new DialogContentItem(AnimationTag_Action.WalkAround_LU),
            };

        public DispatcherTimer RandomAnimationTimer;

        public DispatcherTimer ChangeAnimationTypeTimer;

        /// <summary>
        /// Time of the last LoadCustomizeConfig run; DateTime.MinValue means the pools were never
        /// built. It is static, so all instances share one day-long cache.
        /// </summary>
        private static DateTime CustomizeAnimationLastUpdate = DateTime.MinValue;

        /// <summary>
        /// Bounds of the random number of seconds added to both timers' minute intervals on every
        /// reschedule.
        /// </summary>
        private int randomMin = 10;
        private int randomMax = 30;

        /// <summary>
        /// 隨機動作最小間隔時間(min)
        /// </summary>
        private int randomAnimationInterval = 1;

        /// <summary>
        /// 姿態切換最大間隔時間(min)
        /// </summary>
        private int changeAnimationInterval = 5;
        public readonly int changeAnimationInterval_Default = 5;

        #endregion Values

        public RandomAnimationHelper()
        {
            // 更新"自定義姿態"
            LoadCustomizeConfig();

            // One random seconds value seeds both first intervals. For example, a value of 20
            // gives 00:01:20 for the random-animation timer and 00:05:20 for the posture-change
            // timer.
            int interval = MathExtension.GetRandomValue(randomMin, randomMax);

            // 處理隨機動作Timer
            RandomAnimationTimer = new DispatcherTimer(
                DispatcherPriority.Background);
            // The TimeSpan arguments are days, hours, minutes, seconds and milliseconds, so
            // randomAnimationInterval counts in minutes.
            RandomAnimationTimer.Interval = new TimeSpan(0, 0, randomAnimationInterval, interval, 0);
            RandomAnimationTimer.Tick += RandomAnimationTimer_Tick;

            // 處理切換姿態Timer
            ChangeAnimationTypeTimer = new DispatcherTimer(
                DispatcherPriority.Background);
            ChangeAnimationTypeTimer.Interval = new TimeSpan(0, 0, changeAnimationInterval, interval, 0);
            ChangeAnimationTypeTimer.Tick += ChangeAnimationType_Tick;
            Logger.WriteLog(
                LogType.DEBUG_LOG, "ChangeAnimationType_Tick, Next time : {0}, TimeSpan : {1}",
                DateTime.Now.Add(ChangeAnimationTypeTimer.Interval),
                ChangeAnimationTypeTimer.Interval);
        }

        /// <summary>
        /// Starts both timers; ticks then run on the dispatcher thread that created them. If the
        /// first Start throws, the second timer is not started and the error is only logged.
        /// </summary>
        public void Start()
        {
            try
            {
                RandomAnimationTimer.Start();
                ChangeAnimationTypeTimer.Start();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #region Timer - RandomAnimation

        /// <summary>
        /// Each tick first reschedules the next tick with a fresh 10 to 30 seconds, then publishes
        /// a new tag. This keeps the gaps between random animations uneven.
        /// </summary>
        private void RandomAnimationTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Interval
                int interval = MathExtension.GetRandomValue(randomMin, randomMax);
                RandomAnimationTimer.Interval = new TimeSpan(0, 0, randomAnimationInterval, interval, 0);

                // AnimationTag
                int tag = MathExtension.GetRandomValue(1, 100);

                // A tag equal to the current value leaves the property unchanged, so
                // RandomAnimationChanged is skipped for that tick.
                RunningOnRandomAnimation = tag;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Static WPF callback that forwards the change to the instance event; e carries both the
        /// old and the new tag.
        /// </summary>
        private static void OnRandomAnimationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RandomAnimationHelper helper = d as RandomAnimationHelper;
            if (helper != null && helper.RandomAnimationChanged != null)
            {
                helper.RandomAnimationChanged(helper, e);
            }
        }

        public event DependencyPropertyChangedEventHandler RandomAnimationChanged;

        public int RunningOnRandomAnimation
        {
            get { return (int)GetValue(RunningOnRandomAnimationProperty); }
            private set
            {
                SetValue(RunningOnRandomAnimationPropertyKey, value);
            }
        }

        #endregion Timer - RandomAnimation

        #region Timer - ChangeAnimationType

        /// <summary>
        /// Mirrors the random-animation tick, using changeAnimationInterval minutes as the base of
        /// the next interval.
        /// </summary>
        private void ChangeAnimationType_Tick(object sender, EventArgs e)
        {
            try
            {
                // Interval
                int interval = MathExtension.GetRandomValue(randomMin, randomMax);
                ChangeAnimationTypeTimer.Interval = new TimeSpan(0, 0, changeAnimationInterval, interval, 0);
                Logger.WriteLog(
                    LogType.DEBUG_LOG, "Next time : {0}, TimeSpan : {1}",
                    DateTime.Now.Add(ChangeAnimationTypeTimer.Interval),
                    ChangeAnimationTypeTimer.Interval);

                // AnimationTag
                int tag = MathExtension.GetRandomValue(1, 100);

                // As with the other tag, a repeat of the current value raises no
                // ChangeAnimationTypeChanged.
                RunningOnChangeAnimationType = tag;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// newValue is in minutes, and an equal value changes nothing. On an enabled
        /// DispatcherTimer, assigning Interval recomputes the due time from now, so the next
        /// posture change comes newValue minutes plus 10 to 30 seconds after this call.
        /// </summary>
        public void UpdateChangeAnimationInterval(int newValue)
        {
            try
            {
                if (changeAnimationInterval != newValue)
                {
                    Logger.WriteLog(LogType.DEBUG_LOG, "Old interval : {0} (min), New interval : {1} (min)",
                        changeAnimationInterval, newValue);

                    int interval = MathExtension.GetRandomValue(randomMin, randomMax);
                    changeAnimationInterval = newValue;

                    // 重新設定Timer
                    ChangeAnimationTypeTimer.Interval = new TimeSpan(0, 0, changeAnimationInterval, interval, 0);
                    Logger.WriteLog(LogType.DEBUG_LOG, "Next time : {0}, TimeSpan : {1}",
                        DateTime.Now.Add(ChangeAnimationTypeTimer.Interval),
                        ChangeAnimationTypeTimer.Interval);
                }
            }
            catch (Exception ex)
            {
                // Reached, for example, when the setter rejects a negative span: newValue -1 with
                // 20 seconds gives -40 seconds. The field falls back to 5 while the timer keeps
                // its previous interval.
                changeAnimationInterval = changeAnimationInterval_Default;
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private static void OnChangeAnimationTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RandomAnimationHelper helper = d as RandomAnimationHelper;
            if (helper != null && helper.ChangeAnimationTypeChanged != null)
            {
                helper.ChangeAnimationTypeChanged(helper, e);
            }
        }

        public event DependencyPropertyChangedEventHandler ChangeAnimationTypeChanged;

        public int RunningOnChangeAnimationType
        {
            get { return (int)GetValue(RunningOnChangeAnimationTypeProperty); }
            private set
            {
                SetValue(RunningOnChangeAnimationTypePropertyKey, value);
            }
        }

        #endregion Timer - ChangeAnimationType

        #region Private

        /// <summary>
        /// Cached pools that LoadCustomizeConfig rebuilds; GetRandomAnimationList hands out copies
        /// of them.
        /// </summary>
        public static List<DialogContentItem> RandomAnimationList_Sit { get; private set; }
        public static List<DialogContentItem> RandomAnimationList_Stand { get; private set; }
        public static List<DialogContentItem> RandomAnimationList_WalkAround { get; private set; }

        /// <summary>
        /// Read each time a Stand pool is built, so it follows the current walk-around support.
        /// </summary>
        private static List<DialogContentItem> DefaultRandomAnimationList_Stand
        {
            get
            {
                return SupportedModeHelper.isSupport_WalkAround ?
                    _RandomAnimationList_Stand_Support_WalkAround :
                    _RandomAnimationList_Stand_NotSupport_WalkAround;
            }
        }

        #endregion Private

        #region Function

        /// <summary>
        /// 取得隨機姿態清單
        /// </summary>
        /// <param name="listType">
        /// 0 : Random_Stand
        /// 1 : Random_Sit
        /// </param>
        /// <returns></returns>
        public static List<DialogContentItem> GetRandomAnimationList(AnimationTag_CurrentPosture listType,
            bool isSkipDateCheck)
        {
            // Stays empty for an unknown posture or when building fails.
            List<DialogContentItem> resultList = new List<DialogContentItem>();
            try
            {
                // 2020/08/19 - 每隔一天更新一次自定義姿態清單
                if (CustomizeAnimationLastUpdate == DateTime.MinValue ||
                    DateTime.Now > CustomizeAnimationLastUpdate.AddDays(1))
                {
                    // Rebuilds all three pools when they were never loaded or are more than a day
                    // old. For example, pools built Monday at 09:00 are rebuilt by the first call
                    // after Tuesday 09:00.
                    LoadCustomizeConfig();
                }

                // With date checks on, the caller receives a copy of the cached pool, so changing
                // it leaves the cache intact. With isSkipDateCheck true, the pool is rebuilt now,
                // every customized package's time window is ignored, and the cache is left
                // unchanged.
                if (!isSkipDateCheck)
                {
                    if (listType == AnimationTag_CurrentPosture.Sit)
                    {
                        resultList = RandomAnimationList_Sit.ToList();
                    }
                    else if (listType == AnimationTag_CurrentPosture.Stand)
                    {
                        resultList = RandomAnimationList_Stand.ToList();
                    }
                    else if (listType == AnimationTag_CurrentPosture.WalkAround)
                    {
                        resultList = RandomAnimationList_WalkAround.ToList();
                    }
                    else
                    {
                        Logger.log_error("Error : Wrong AnimationTag_CurrentPosture : " + listType.ToString(), LogType.ERROR_LOG, MethodBase.GetCurrentMethod());
                    }
                }
                else
                {
                    resultList = LoadRandomAnimationList(listType, isSkipDateCheck);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return resultList;
        }

        /// <summary>
        /// Sums Weights over the list; an empty list gives 0, and an exception such as a null list
        /// is logged and also gives 0.
        /// </summary>
        public static int CalWeights(List<DialogContentItem> list)
        {
            int allWeights = 0;
            try
            {
                foreach (DialogContentItem item in list)
                {
                    allWeights += item.Weights;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return allWeights;
        }

        /// <summary>
        /// The first item is the fallback result; a default-constructed item is returned for an
        /// empty list or when an exception is caught before any pick.
        /// </summary>
        public static DialogContentItem GetRandomAnimation_Weights(List<DialogContentItem> list)
        {
            DialogContentItem result = new DialogContentItem();
            try
            {
                if (list.Count() > 0)
                {
                    result = list[0];
                }

                int allWeights = 0;
                foreach (DialogContentItem item in list)
                {
                    allWeights += item.Weights;
                }

                // Walks the draw down by each weight and takes the item that pushes it below zero.
                // With weights 5 and 5 and a draw of 7: 7-5=2, then 2-5=-3, so the second item
                // wins. If the loop never goes below zero, the first item is kept.
                int randomValue = MathExtension.GetRandomValue(1, allWeights);
                foreach (DialogContentItem item in list)
                {
                    randomValue -= item.Weights;
                    if (randomValue < 0)
                    {
                        result = item;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the Sit, Stand and WalkAround pools and stamps the cache time.
        /// LoadRandomAnimationList logs its own errors and still returns, so the stamp is set even
        /// when a pool comes back partial or empty, and it is not rebuilt for another day.
        /// </summary>
        private static void LoadCustomizeConfig()
        {
            try
            {
                RandomAnimationList_Sit =
                    LoadRandomAnimationList(AnimationTag_CurrentPosture.Sit, false);

                RandomAnimationList_Stand =
                    LoadRandomAnimationList(AnimationTag_CurrentPosture.Stand, false);

                RandomAnimationList_WalkAround =
                    LoadRandomAnimationList(AnimationTag_CurrentPosture.WalkAround, false);

                CustomizeAnimationLastUpdate = DateTime.Now;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Builds a pool in this order: Random dialog-content items, then posture-specific
        /// dialog-content items, then built-in defaults, then customized items. The order matters
        /// because the first entry is the fallback in GetRandomAnimation_Weights.
        /// </summary>
        private static List<DialogContentItem> LoadRandomAnimationList(
            AnimationTag_CurrentPosture listType, bool isSkipDateCheck)
        {
            List<DialogContentItem> result = new List<DialogContentItem>();
            try
            {
                // The dialog-content config is read once per build and is only consulted for Sit
                // and Stand.
                DialogContentPackage dialogContentPackage = JsonHelper.LoadDialogContentConfig();

                if (listType == AnimationTag_CurrentPosture.Sit)
                {
                    result.InsertRange(0, DefaultRandomAnimationList_Sit);

                    // 處理客製化內容
                    if (dialogContentPackage.DialogContent_Dictionary
                        .ContainsKey(EventType.Random_Sit))
                    {
                        // Inserting at index 0 puts the Random_Sit items ahead of the defaults
                        // added just before.
                        result.InsertRange(0, dialogContentPackage.DialogContent_Dictionary[EventType.Random_Sit]);
                    }

                    if (dialogContentPackage.DialogContent_Dictionary
                        .ContainsKey(EventType.Random))
                    {
                        // Inserted last at index 0, so Random items lead the list.
                        result.InsertRange(0, dialogContentPackage.DialogContent_Dictionary[EventType.Random]);
                    }
                }
                else if (listType == AnimationTag_CurrentPosture.Stand)
                {
                    // Same ordering as Sit: Random items, then Random_Stand items, then the Stand
                    // defaults.
                    result.InsertRange(0, DefaultRandomAnimationList_Stand);

                    // 處理客製化內容
                    if (dialogContentPackage.DialogContent_Dictionary
                        .ContainsKey(EventType.Random_Stand))
                    {
                        result.InsertRange(0, dialogContentPackage.DialogContent_Dictionary[EventType.Random_Stand]);
                    }

                    if (dialogContentPackage.DialogContent_Dictionary
                        .ContainsKey(EventType.Random))
                    {
                        result.InsertRange(0, dialogContentPackage.DialogContent_Dictionary[EventType.Random]);
                    }
                }
                else if (listType == AnimationTag_CurrentPosture.WalkAround)
                {
                    // Adds nothing; see DefaultRandomAnimationList_WalkAround.
                    result.InsertRange(0, DefaultRandomAnimationList_WalkAround);
                }
                else
                {
                    Logger.log_error("Error : Wrong AnimationTag_CurrentPosture : " + listType.ToString(), LogType.ERROR_LOG, MethodBase.GetCurrentMethod());
                }

                // 讀取自定義姿態
                List<CustomizeAnimationPackage> customizeConfigList = JsonHelper.LoadCustomizeConfig();
                // A package is kept when its event type is Random, or when it is Random_Sit or
                // Random_Stand and matches the requested posture.
                foreach (CustomizeAnimationPackage cfgPackage in customizeConfigList)
                {
                    // check eventType
                    bool isCheckPass = false;
                    // Random packages apply to every posture, and they are the only source for
                    // WalkAround.
                    if (cfgPackage.CustomizePackageEventType == EventType.Random)
                    {
                        isCheckPass = true;
                    }

                    if (cfgPackage.CustomizePackageEventType == EventType.Random_Sit &&
                        listType == AnimationTag_CurrentPosture.Sit)
                    {
                        isCheckPass = true;
                    }

                    if (cfgPackage.CustomizePackageEventType == EventType.Random_Stand &&
                        listType == AnimationTag_CurrentPosture.Stand)
                    {
                        isCheckPass = true;
                    }

                    if (!isCheckPass)
                    {
                        continue;
                    }

                    // check time
                    DateTime now = DateTime.Now;
                    bool isSpecifiedTime = false;
                    // Used by GetRandomAnimationList to list every eligible package regardless of
                    // its time window.
                    if (isSkipDateCheck)
                    {
                        isSpecifiedTime = true;
                    }
                    else if (cfgPackage.CustomizePackageTimeType == TimeType.SpecifiedDate)
                    {
                        // Both ends are inclusive and compare full date and time, so an EndTime at
                        // 00:00 excludes the rest of that day.
                        if (now >= cfgPackage.StartTime && now <= cfgPackage.EndTime)
                        {
                            isSpecifiedTime = true;
                        }
                    }
                    else if (cfgPackage.CustomizePackageTimeType == TimeType.CycleDate)
                    {
                        // Only month and day are kept, projected onto the current year at
                        // midnight, so the window repeats yearly. For example, 04-30 to 05-02
                        // matches from 30 April 00:00 until 2 May 00:00. 29 February becomes the
                        // 28th in other years. A start after the end spans the year end: 12-20 to
                        // 01-05 matches from 20 December 00:00 until 5 January 00:00.
                        DateTime startTime = cfgPackage.StartTime.AddYears(now.Year - cfgPackage.StartTime.Year).Date;
                        DateTime endTime = cfgPackage.EndTime.AddYears(now.Year - cfgPackage.EndTime.Year).Date;
                        if (startTime <= endTime ? now >= startTime && now <= endTime : now >= startTime || now <= endTime)
                        {
                            isSpecifiedTime = true;
                        }
                    }
                    else
                    {
                        // Any other time type counts as always active.
                        isSpecifiedTime = true;
                    }

                    if (isSpecifiedTime)
                    {
                        foreach (CustomizeAnimationItem item in cfgPackage.CustomizeAnimationList)
                        {
                            // check animation dll exist
                            string animationPath = AnimationGroup.GetAnimationPath(
                                new AnimationGroup(AnimationLayer.Character, item.Action),
                                ImageType.dll, AppInfo.BaseDir, item.ActionPar);
                            // An item is skipped when the animation dll that GetAnimationPath
                            // resolves for its Action and ActionPar is not on disk.
                            if (!System.IO.File.Exists(animationPath))
                            {
                                continue;
                            }

                            // Customized items are appended after all dialog-content items and
                            // defaults.
                            result.Add(new DialogContentItem(item));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return result;
        }

        #endregion Function
    }
}
