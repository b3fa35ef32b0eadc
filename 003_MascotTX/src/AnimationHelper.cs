/*
 * Loads, caches and queues animation data. Frames are read from JSON under a base path set by
 * Init_Animation, and the four basic postures are preloaded into AnimationLibrary under
 * Layer_Action keys. GetAnimation_Combined merges a primary animation with optional extra layers
 * (clock time, or minimized role, effect or icon) into one list per frame, with the primary layer
 * first. Callers enqueue events per layer with AddAnimationToQueue and take the highest-level
 * unexpired one with GetNextAnimationFromQueue. The current posture selects the normal animation
 * and starts or stops the random posture-change timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Mascot_TX
{
    public class AnimationHelper
    {
        /// <summary>
        /// Static, so queue access is serialized across every AnimationHelper instance.
        /// </summary>
        private static Object AnimationQueue_mutex = new Object();
        /// <summary>
        /// Cache of loaded animation data in GetCacheKey's format, for example "Character_Sit".
        /// </summary>
        public Dictionary<string, Animation_Data> AnimationLibrary;
        public Dictionary<AnimationGroup, Animation_CombinedData> AnimationLibrary_Combined { get; set; }
        /// <summary>
        /// Pending events per layer name, kept in descending Level. Each layer's list must already
        /// exist here, because the add and take methods index it directly.
        /// </summary>
        public Dictionary<string, List<Animation_CombinedData>> AnimationQueue;
        private string Base_path;
        private MainWindowViewModel _mainWindowViewModel;

        private AnimationTag_CurrentPosture _CurrentAnimationType;
        public AnimationTag_CurrentPosture CurrentAnimationType
        {
            get
            {
                return _CurrentAnimationType;
            }

            // The setter body is empty, so assignments are discarded; the posture changes only
            // through ChangeCurrentAnimationType.
            private set
            {

            }
        }

        /// <summary>
        /// These actions are never loaded through the generic uncached path in
        /// GetAnimation_Combined; their frames come only from the simple-mode branches.
        /// </summary>
        public static readonly List<AnimationTag_Action> ExceptionList_Animation = new List<AnimationTag_Action> {
            AnimationTag_Action.Minimized, AnimationTag_Action.Minimized_Simple, 
            AnimationTag_Action.Minimized_Revert, AnimationTag_Action.Minimized_Simple_Revert
                };

        /// <summary>
        /// Actions preloaded by LoadCacheAnimation.
        /// </summary>
        readonly List<AnimationTag_Action> CachedAnimation_List = new List<AnimationTag_Action>()
        {
            AnimationTag_Action.Sit,
            AnimationTag_Action.Stand,
            AnimationTag_Action.Walk_Left,
            AnimationTag_Action.Walk_Right
        };

        public AnimationHelper(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
            AnimationLibrary = new Dictionary<string, Animation_Data>();
            AnimationLibrary_Combined = new Dictionary<AnimationGroup, Animation_CombinedData>();
            AnimationQueue = new Dictionary<string, List<Animation_CombinedData>>();
            // The range yields a start value in 10..39; an even value starts the mascot sitting,
            // an odd one standing. _mainWindowViewModel is set first because
            // ChangeCurrentAnimationType reads it.
            int randomSeed = Enumerable.Range(10, 30).OrderBy(n => n * n * (new Random()).Next()).First();
            if (randomSeed % 2 == 0)
            {
                ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Sit);
            }
            else
            {
                ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
            }
        }
        /// <summary>
        /// Must run before animations are loaded, since every JSON read uses Base_path.
        /// </summary>
        public void Init_Animation(string base_path)
        {
            try
            {
                Base_path = base_path;
                LoadCacheAnimation();

            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
            }
        }
        public void LoadCacheAnimation()
        {
            try
            {
                AnimationGroup animationGroup = new AnimationGroup(AnimationLayer.Character);
                // One AnimationGroup is reused with its action overwritten on each pass;
                // JsonToAnimationFrame reads it before the next change.
                foreach (var animationTag in CachedAnimation_List)
                {
                    Animation_Data animation_Data = new Animation_Data();
                    animationGroup.Character_Action = animationTag;
                    JsonHelper.JsonToAnimationFrame(Base_path, animationGroup, animation_Data);
                    string key = animationGroup.Layer.ToString() + "_" + animationTag.ToString();
                    // A duplicate key is logged and the first entry kept, which is why
                    // GetAnimation_Combined clears the library before reloading.
                    if (AnimationLibrary.ContainsKey(key)) Logger.log_error("Error : The Key " + animationTag.ToString() + ", is exist in the AnimationLibrary", logLVL: 0, MethodBase.GetCurrentMethod());
                    else
                    {
                        AnimationLibrary.Add(key, animation_Data);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, leaving the actions loaded so far in the library.
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Only the Character layer has a normal animation. Other layers get a new empty
        /// Animation_CombinedData, and an exception gives null.
        /// </summary>
        public Animation_CombinedData GetNormalAnimation(AnimationLayer LayerKey)
        {
            try
            {
                if (LayerKey == AnimationLayer.Character)
                    return NormalAnimation_Character(LayerKey);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
                return null;
            }

            return new Animation_CombinedData();
        }
        public Animation_CombinedData GetAnimation_Combined(Animation_CombinedData tempAnimation_Combined)
        {
            try
            {
                List<Animation_Data> animation_List = new List<Animation_Data>();

                AnimationGroup tempAnimationGroup = tempAnimation_Combined.Event_Parameter.AnimationGroupParameter;
                Animation_Data tempAnimationData = new Animation_Data();

                // CustomizedPath keys on its Parameter, so each custom path is looked up on its
                // own.
                string key = GetCacheKey(animation_CombinedData: tempAnimation_Combined);
                if (AnimationLibrary.ContainsKey(key))
                {
                    tempAnimationData = AnimationLibrary[key];
                    #region Cache data check
                    // A cached entry with zero MaxSize is treated as badly loaded, so the whole
                    // library is cleared and reloaded. If the key is still absent, the indexer
                    // throws and the method returns null after logging.
                    if (tempAnimationData.Animation_Parameter.MaxSize_H == 0 || tempAnimationData.Animation_Parameter.MaxSize_W == 0)
                    {
                        AnimationLibrary.Clear();
                        LoadCacheAnimation();
                        tempAnimationData = AnimationLibrary[key];
                    }
                    #endregion
                }
                else if (!ExceptionList_Animation.Contains(tempAnimationGroup.Character_Action))
                {
                    // Uncached actions are read fresh on every call and are not added to the
                    // library.
                    JsonHelper.JsonToAnimationFrame(Base_path, tempAnimationGroup, tempAnimationData, tempAnimation_Combined.Event_Parameter.Parameter);
                }
                animation_List.Add(tempAnimationData);

                #region Get Animation

                Animation_Data tempExtraAnimationData = new Animation_Data();
                // Try Get Extra Animation

                switch (tempAnimationGroup.Character_Action)
                {
                    // Clock animations get a second layer, read with the "Time" parameter.
                    case AnimationTag_Action.OClock:
                        JsonHelper.JsonToAnimationFrame(Base_path, tempAnimationGroup, tempExtraAnimationData, "Time");
                        animation_List.Add(tempExtraAnimationData);
                        break;
                    // In simple mode the primary data is replaced: Minimized and Minimized_Revert
                    // get "Role" plus "Effect" layers, and the _Simple variants get one "Icon"
                    // layer. Without simple mode these actions keep the empty primary data.
                    case AnimationTag_Action.Minimized:
                        if (SupportedModeHelper.isSupport_SimpleMode)
                        {
                            animation_List.Clear();
                            JsonHelper.JsonToAnimationFrame(Base_path, tempAnimationGroup, tempAnimationData, "Role");
                            animation_List.Add(tempAnimationData);
                            JsonHelper.JsonToAnimationFrame(Base_path, tempAnimationGroup, tempExtraAnimationData, "Effect");
                            animation_List.Add(tempExtraAnimationData);
                        }
                        break;
                    case AnimationTag_Action.Minimized_Simple:
                        if (SupportedModeHelper.isSupport_SimpleMode)
                        {
                            animation_List.Clear();
                            JsonHelper.JsonToAnimationFrame(Base_path, tempAnimationGroup, tempAnimationData, "Icon");
                            animation_List.Add(tempAnimationData);
                        }
                        break;
                    case AnimationTag_Action.Minimized_Revert:
                        if (SupportedModeHelper.isSupport_SimpleMode)
                        {
                            animation_List.Clear();
                            JsonHelper.JsonToAnimationFrame(Base_path, tempAnimationGroup, tempAnimationData, "Role");
                            animation_List.Add(tempAnimationData);
                            JsonHelper.JsonToAnimationFrame(Base_path, tempAnimationGroup, tempExtraAnimationData, "Effect");
                            animation_List.Add(tempExtraAnimationData);
                        }
                        break;
                    case AnimationTag_Action.Minimized_Simple_Revert:
                        if (SupportedModeHelper.isSupport_SimpleMode)
                        {
                            animation_List.Clear();
                            JsonHelper.JsonToAnimationFrame(Base_path, tempAnimationGroup, tempAnimationData, "Icon");
                            animation_List.Add(tempAnimationData);
                        }
                        break;
                    default: break;
                }
                #endregion Get Animation

                #region Set _AnimationFrameList
                // Parameters come from the primary data only.
                tempAnimation_Combined.Animation_Parameter = tempAnimationData.Animation_Parameter;
                // Frames gets one list per primary frame, holding the i-th frame of every layer
                // with the primary first; ChangeFrame reads index 0 for window offsets. A 3-frame
                // clock animation with a 3-frame Time layer gives 3 entries of 2 frames each. An
                // extra layer with fewer frames makes the indexer throw, and the method returns
                // null.
                for (int i = 0; i < tempAnimationData.Frames.Count(); i++)
                {
                    List<AnimationFrame> tempAnimationFrames = new List<AnimationFrame>();
                    foreach (var animation_Data in animation_List)
                    {
                        tempAnimationFrames.Add(animation_Data.Frames[i]);
                    }
                    tempAnimation_Combined.Frames.Add(tempAnimationFrames);
                }

                #endregion
                // The passed-in object is filled in and returned, not copied.
                return tempAnimation_Combined;
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
                return null;
            }
        }

        /// <summary>
        /// Queues an event for the layer and keeps the list in descending Level. Returns false only
        /// after an exception is logged, such as when the layer has no list yet.
        /// </summary>
        public bool AddAnimationToQueue(AnimationLayer LayerKey, EventParameter eventParameter)
        {
            try
            {
                string LayerKeyString = LayerKey.ToString();
                Animation_CombinedData new_Animation = new Animation_CombinedData();
                new_Animation.Event_Parameter = eventParameter;

                if (new_Animation != null)
                {
                    new_Animation.Event_Parameter = eventParameter;
                    lock (AnimationQueue_mutex)
                    {
                        AnimationQueue[LayerKeyString].Add(new_Animation);

                        // OrderByDescending is stable, so events of equal Level keep arrival
                        // order; adding a 5 to [5, 2] gives [5, 5(new), 2].
                        AnimationQueue[LayerKeyString] = AnimationQueue[LayerKeyString].OrderByDescending(s => s.Event_Parameter.Level).ToList();
                    }
                }
                else
                {
                    Logger.log_error("Error : Can not get the animation : Charging", logLVL: 0, MethodBase.GetCurrentMethod());
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
                return false;
            }
        }



        /// <summary>
        /// Returns the highest-level entry that has not expired. An entry with TimeOut 0 or less
        /// (the default -1) never expires. Returns null when the queue is empty, everything has
        /// expired, or an error occurs.
        /// </summary>
        public Animation_CombinedData GetNextAnimationFromQueue(AnimationLayer LayerKey)
        {
            try
            {
                string LayerKeyString = LayerKey.ToString();
                Animation_CombinedData newAnimation = new Animation_CombinedData();

                int matchedIndex = -1;
                lock (AnimationQueue_mutex)
                {
                    if (AnimationQueue[LayerKeyString].Count() != 0)
                    {
                        foreach (var animation in AnimationQueue[LayerKeyString])
                        {
                            // The scan runs from the highest level down and stops at the first
                            // entry still live.
                            if (animation.Event_Parameter.TimeOut <= 0 || (animation.Event_Parameter.ExpireTime > DateTime.Now))
                            {
                                // A clone is taken so GetAnimation_Combined fills a copy, not the
                                // queued object.
                                newAnimation = (Animation_CombinedData)animation.Clone();
                                matchedIndex = AnimationQueue[LayerKeyString].IndexOf(animation);
                                break;
                            }
                        }
                        if (matchedIndex == -1)
                        {
                            AnimationQueue[LayerKeyString].Clear();
                        }
                        else
                        {
                            // The chosen entry and every entry ahead of it are removed, so
                            // higher-level expired events are dropped too. For example, [A level 9
                            // expired, B level 5 live, C level 1] returns B and leaves [C].
                            AnimationQueue[LayerKeyString].RemoveRange(0, matchedIndex + 1);
                            // Frames are loaded while the lock is held, so other queue access
                            // waits for the JSON read.
                            newAnimation = GetAnimation_Combined(newAnimation);
                            return newAnimation;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
            }
            return null;

        }



        /// <summary>
        /// Stand and Sit map to their actions. WalkAround takes the move helper's current move
        /// event and replaces the event parameter, so the layer set above does not apply to it. The
        /// result can be null when GetAnimation_Combined fails.
        /// </summary>
        public Animation_CombinedData NormalAnimation_Character(AnimationLayer LayerKey)
        {
            var result = new Animation_CombinedData();
            try
            {
                AnimationGroup animationGroup = result.Event_Parameter.AnimationGroupParameter;
                animationGroup.Layer = LayerKey;
                if (CurrentAnimationType == AnimationTag_CurrentPosture.Stand)
                {
                    animationGroup.Character_Action = AnimationTag_Action.Stand;
                }
                else if (CurrentAnimationType == AnimationTag_CurrentPosture.Sit)
                {
                    animationGroup.Character_Action = AnimationTag_Action.Sit;
                }
                else
                {
                    result.Event_Parameter = MainWindowViewModel.MainWindowViewModelHelper.moveHelper.currentMoveAnimation;
                }
                result = GetAnimation_Combined(result);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
            }
            return result;
        }

        /// <summary>
        /// Accepts only Stand, Sit and WalkAround. WalkAround stops the posture-change timer and
        /// the other two start it, even when the posture is unchanged; the timer is skipped while
        /// randomAnimationHelper is null.
        /// </summary>
        public void ChangeCurrentAnimationType(AnimationTag_CurrentPosture newAnimationType)
        {
            try
            {
                #region Validation
                if (newAnimationType != AnimationTag_CurrentPosture.Stand
                    && newAnimationType != AnimationTag_CurrentPosture.Sit
                    && newAnimationType != AnimationTag_CurrentPosture.WalkAround)
                {
                    Logger.log_error("Error : Illegal action type : " + newAnimationType, logLVL: 0, MethodBase.GetCurrentMethod());
                    return;
                }
                #endregion
                // The caller's name from Logger, used only in the log line.
                string methodName = Logger.GetPreviousLevelName("Method");
                if (_CurrentAnimationType == newAnimationType)
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "({0}) The same animation type : {1}", methodName, _CurrentAnimationType);
                }
                else
                {
                    Logger.WriteLog(LogType.INFO_LOG, "({0}) Change the animation type : {1} => {2}", methodName, _CurrentAnimationType, newAnimationType);
                    _CurrentAnimationType = newAnimationType;
                }
                if (newAnimationType == AnimationTag_CurrentPosture.WalkAround)
                {
                    if (_mainWindowViewModel.randomAnimationHelper != null && _mainWindowViewModel.randomAnimationHelper.ChangeAnimationTypeTimer.IsEnabled == true)
                    {
                        _mainWindowViewModel.randomAnimationHelper.ChangeAnimationTypeTimer.Stop();
                    }
                }
                else
                {
                    if (_mainWindowViewModel.randomAnimationHelper != null && _mainWindowViewModel.randomAnimationHelper.ChangeAnimationTypeTimer.IsEnabled == false)
                    {
                        _mainWindowViewModel.randomAnimationHelper.ChangeAnimationTypeTimer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
            }

        }

        /// <summary>
        /// Forms "Layer_Action", for example "Character_Stand". For CustomizedPath on the Character
        /// layer, the event Parameter itself is the key. An error returns whatever was built so
        /// far, possibly empty.
        /// </summary>
        public static string GetCacheKey(Animation_CombinedData animation_CombinedData)
        {
            string result = "";
            try
            {
                var animationGroupParameter = animation_CombinedData.Event_Parameter.AnimationGroupParameter;
                result = string.Format("{0}_{1}", animationGroupParameter.Layer.ToString(), animationGroupParameter.Character_Action.ToString());
                if (animationGroupParameter.Layer == AnimationLayer.Character && animationGroupParameter.Character_Action == AnimationTag_Action.CustomizedPath)
                {
                    result = animation_CombinedData.Event_Parameter.Parameter;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
            }
            return result;
        }
    }
}
