/*
 * Moves the character window on a dispatcher timer and chooses new walking directions and targets.
 * A direction comes from the walk actions whose side of the screen is far enough away. Its target
 * is a random whole number of per-tick steps that keeps the window's top-left inside the screen.
 * Each tick scales the step, gets the next position from WindowHelper and writes it to the shared
 * view-model helper. At an edge or at the target the tick redirects, stops a run or changes
 * posture. The tick and every direction update share currentMoveParameters and the timer interval,
 * so parameters must be set before ticks can move the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Mascot_TX
{
    /// <summary>
    /// 處理角色行走相關的類別
    /// 職責:
    /// 1. UI移動控制 - 透過Timer定時更新視窗位置來實現角色移動
    /// 2. UI與AI行為之間的溝通 - 將UI移動需求轉換為遊戲邏輯
    /// </summary>
    public class MoveHelper
    {
        /// <summary>
        /// 角色移動的計時器。定期更新角色位置，實現角色的行走效果
        /// </summary>
        DispatcherTimer MoveWindowTimer;

        /// <summary>
        /// 當前角色的移動參數，包含移動方向、速度、目標位置等資訊
        /// </summary>
        MoveParameters currentMoveParameters;

        /// <summary>
        /// 視窗計時器事件參數
        /// </summary>
        public EventParameter currentMoveAnimation;

        /// <summary>
        /// 視窗移動類型
        /// </summary>
        public MoveType currentMoveType;
        /// <summary>
        /// Kind of movement stored in currentMoveType: StartMove sets it, StopMove resets it to
        /// None, and the tick moves the window only while it is not None. Test and
        /// PressDirectionKey compute the next position without move parameters; only WalkAround
        /// passes them.
        /// </summary>
        public enum MoveType
        {
            /// <summary>
            /// No movement; the tick's guard leaves the window where it is.
            /// </summary>
            None = 0,
            /// <summary>
            /// 測試模式
            /// </summary>
            Test = 1,
            /// <summary>
            /// 到處漫遊
            /// </summary>
            WalkAround = 2,
            /// <summary>
            /// 接收到方向鍵後開始行動
            /// </summary>
            PressDirectionKey = 3
        }

        /// <summary>
        /// 可自行走動的ACTION
        /// </summary>
        public List<AnimationTag_Action> WalkAroundList = new List<AnimationTag_Action>()
        {
            AnimationTag_Action.WalkAround_Up,
            AnimationTag_Action.WalkAround_RU,
            AnimationTag_Action.WalkAround_Right,
            AnimationTag_Action.WalkAround_Right_Run,
            AnimationTag_Action.WalkAround_RD,
            AnimationTag_Action.WalkAround_Down,
            AnimationTag_Action.WalkAround_LD,
            AnimationTag_Action.WalkAround_Left,
            AnimationTag_Action.WalkAround_Left_Run,
            AnimationTag_Action.WalkAround_LU
        };
        /// <summary>
        /// Instance view model, used only to change the posture when a target is reached; every
        /// other access in this class goes through the static MainWindowViewModel members.
        /// </summary>
        private MainWindowViewModel _mainWindowViewModel;

        public MoveHelper(MainWindowViewModel mainWindowViewModel)
        {
            try
            {
                _mainWindowViewModel = mainWindowViewModel;

                // Send priority puts the ticks ahead of other queued dispatcher work. The timer is
                // only created here; StartMove starts it.
                MoveWindowTimer = new DispatcherTimer(DispatcherPriority.Send);
                // Starting interval only: every direction update replaces it with the MoveDelay of
                // the new move parameters.
                MoveWindowTimer.Interval = TimeSpan.FromMilliseconds(41);
                MoveWindowTimer.Tick += UpdateWindowPosition;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 每隔一段時間更新角色視窗位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateWindowPosition(object sender, EventArgs e)
        {
            try
            {
                // Reads the action the character animation is actually playing, not the one last
                // requested here. Movement happens only while that action is one of the walk
                // actions, the window is not being held and a move type is active.
                var animation = MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                if (WalkAroundList.Contains(animation) && MainWindow.isHold == false && currentMoveType != MoveType.None)
                {
                    // A mismatch between the playing action and currentMoveParameters is only
                    // logged; the tick still moves the window with the stored parameters.
                    // MoveParameterCheck decides which pairs count as matching.
                    if (!MoveParameterCheck(animation, currentMoveParameters))
                    {
                        Logger.WriteLog(LogType.ERROR_LOG, "Error : Wrong move direction. Current animation {0}, move direction : {1}, X : {2}, Y : {3}",
                            animation, currentMoveParameters.MoveDirection, currentMoveParameters.Left, currentMoveParameters.Top);
                    }

                    #region 開始計算更新後的視窗座標
                    // Left and Top are the per-tick step in unscaled units, so the speed follows
                    // the drawn size, e.g. a step of 4 at Scale 1.5 moves 6 units per tick.
                    double offset_X = currentMoveParameters.Left * MainWindowViewModel.MainWindowViewModelHelper.Scale;
                    double offset_Y = currentMoveParameters.Top * MainWindowViewModel.MainWindowViewModelHelper.Scale;
                    Size OverrideSize = new Size(0, 0);
                    // Only the run actions pass a nonzero size to CalculateNewPosition, a width of
                    // CollisionValue_HitTheWall_Width scaled like the step; walks pass a zero
                    // size.
                    if (currentMoveParameters.MoveDirection == AnimationTag_Action.WalkAround_Right_Run || currentMoveParameters.MoveDirection == AnimationTag_Action.WalkAround_Left_Run)
                    {
                        OverrideSize = new Size(Parameter.CollisionValue_HitTheWall_Width * MainWindowViewModel.MainWindowViewModelHelper.Scale, 0);
                    }
                    // Starts as a default position; because the guard above excludes None, one of
                    // the two branches below always replaces it.
                    WindowHelper.NewWindowPostion newWindowPostion = new WindowHelper.NewWindowPostion();
                    if (currentMoveType == MoveType.PressDirectionKey || currentMoveType == MoveType.Test)
                    {
                        // Key-driven and test movement pass no move parameters, so the position
                        // comes from the step alone.
                        newWindowPostion = WindowHelper.CalculateNewPosition(offset_X, offset_Y, OverrideSize, MainWindow.tempWindow, MainWindowViewModel.currentScreen, null);
                    }
                    else if (currentMoveType == MoveType.WalkAround)
                    {
                        // Wander mode passes the current move parameters, which carry SourcePoint,
                        // TargetPoint and the distances between them.
                        newWindowPostion = WindowHelper.CalculateNewPosition(offset_X, offset_Y, OverrideSize, MainWindow.tempWindow, MainWindowViewModel.currentScreen, currentMoveParameters);
                    }
                    // The new position is written before any edge handling below, so StopMove and
                    // the position correction act after the window has already moved this tick.
                    MainWindowViewModel.MainWindowViewModelHelper.Windows_Left = newWindowPostion.X;
                    MainWindowViewModel.MainWindowViewModelHelper.Windows_Top = newWindowPostion.Y;
                    #endregion

                    #region 更新邊碰撞後的方向
                    // 只有非抓取狀態下才需要跟著更新方向，
                    // 因為抓取狀態下最主要優先是需要符合被抓取後的移動軌跡，
                    // 即使被抓到側邊，也只需輸出個跟牆壁接觸的動作，但不影響移動軌跡

                    #region 到達邊界Start
                    // touch the left of screen, change direction
                    if (newWindowPostion.WindowSide_X == WindowHelper.WindowPosition.Left)
                    {
                        // Edge handling is an else-if chain: left, right, top, then bottom, and
                        // the target check runs only when no edge was touched. While the posture
                        // is WalkAround, any edge draws a fresh random direction, because Inside
                        // forces none, from the sides that are still far enough away.
                        if (MainWindowViewModel.MainWindowViewModelHelper.AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround)
                        {
                            UpdateDirection(WindowHelper.WindowPosition.Inside, false);
                        }
                        else if (currentMoveParameters.MoveDirection == AnimationTag_Action.WalkAround_Left_Run ||
                           currentMoveParameters.MoveDirection == AnimationTag_Action.WalkAround_Right_Run)
                        {
                            // In any other posture a run into a side wall stops the timer first so
                            // later ticks move nothing, then plays the hit-wall action for that
                            // side and corrects the position against it. A plain walk in another
                            // posture keeps going.
                            StopMove();
                            MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.Action_HitWall(newWindowPostion.WindowSide_X);
                            WindowHelper.WindowPosition_Correction(newWindowPostion.WindowSide_X);
                        }
                    }
                    // touch the right of screen, change direction
                    else if (newWindowPostion.WindowSide_X == WindowHelper.WindowPosition.Right)
                    {
                        // Same handling as the left edge, for the right side.
                        if (MainWindowViewModel.MainWindowViewModelHelper.AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround)
                        {
                            UpdateDirection(WindowHelper.WindowPosition.Inside, false);
                        }
                        else if (currentMoveParameters.MoveDirection == AnimationTag_Action.WalkAround_Left_Run ||
                           currentMoveParameters.MoveDirection == AnimationTag_Action.WalkAround_Right_Run)
                        {
                            StopMove();
                            MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.Action_HitWall(newWindowPostion.WindowSide_X);
                            WindowHelper.WindowPosition_Correction(newWindowPostion.WindowSide_X);
                        }
                    }
                    // touch the top of screen, change direction
                    else if (newWindowPostion.WindowSide_Y == WindowHelper.WindowPosition.Top)
                    {
                        // Top and bottom only redirect a WalkAround posture; no run action moves
                        // vertically, so other postures keep moving.
                        if (MainWindowViewModel.MainWindowViewModelHelper.AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround)
                        {
                            UpdateDirection(WindowHelper.WindowPosition.Inside, false);
                        }
                    }
                    // touch the buttom of screen, change direction
                    else if (newWindowPostion.WindowSide_Y == WindowHelper.WindowPosition.Buttom)
                    {
                        if (MainWindowViewModel.MainWindowViewModelHelper.AnimationLibraryHandler.CurrentAnimationType == AnimationTag_CurrentPosture.WalkAround)
                        {
                            UpdateDirection(WindowHelper.WindowPosition.Inside, false);
                        }
                    }
                    #endregion
                    #region 抵達目標Start
                    else if(newWindowPostion.isReachTarget)
                    {
                        // Reaching the target passes true so UpdateDirection first rolls for a
                        // stand or sit posture before choosing a new direction.
                        UpdateDirection(WindowHelper.WindowPosition.Inside, true);
                    }
                    #endregion
                    #endregion
                }
            }

            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 開始移動視窗(Ai Pet自走模式使用)
        /// </summary>
        public void StartMove(WindowHelper.WindowPosition windowPosition, MoveType moveType)
        {
            try
            {
                currentMoveType = moveType;
                // Picks and plays a direction for the given position before starting the timer, so
                // the first tick already has move parameters and the matching interval.
                UpdateDirection(windowPosition, false);
                MoveWindowTimer.Start();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 開始移動視窗
        /// </summary>
        public void StartMove(MoveType moveType)
        {
            try
            {
                currentMoveType = moveType;
                // Starts ticking with the move parameters already stored; they must have been set
                // beforehand, e.g. through UpdateDirection(MoveParameters, ...).
                MoveWindowTimer.Start();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 停止移動視窗
        /// </summary>
        public void StopMove()
        {
            try
            {
                MoveWindowTimer.Stop();
                // Both the timer and the move type gate movement; StartMove sets them again
                // together.
                currentMoveType = MoveType.None;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        public bool isEnable()
        {
            // True while the timer runs, i.e. between StartMove and StopMove, not whether the
            // window moved on the last tick.
            return MoveWindowTimer.IsEnabled;
        }

        /// <summary>
        /// 取得新的方向, 並更新動畫
        /// </summary>
        /// <param name="windowPosition"></param>
        /// <param name="isReachTarget"></param>
        public void UpdateDirection(WindowHelper.WindowPosition windowPosition, bool isReachTarget)
        {
            try
            {
                #region 抵達目地排機率轉換SubAction
                // Both posture rolls share one draw. With a stand probability of 20 and a sit
                // probability of 50, draws 1–20 stand, 21–50 sit, and the rest walk on. Sit is
                // therefore reachable only when its value exceeds the stand value. Either posture
                // change returns without generating a direction.
                if (isReachTarget)
                {
                    int random = MathExtension.GetRandomValue(1, 100);
                    // 一定機率由抵達目地切換成站立
                    if (random <= Parameter.WalkAround_ChangeToStand_ReachTarget_Probability)
                    {
                        _mainWindowViewModel.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Stand);
                        return;
                    }
                    // 一定機率由抵達目地切換成坐姿
                    else if (random <= Parameter.WalkAround_ChangeToSit_ReachTarget_Probability)
                    {
                        _mainWindowViewModel.ChangeCurrentAnimationType(AnimationTag_CurrentPosture.Sit);
                        return;
                    }
                }
                #endregion

                #region 產生移動參數
                // GenNewDirection also sets currentMoveParameters and the timer interval; the
                // returned event is kept in currentMoveAnimation.
                var newAnimation = GenNewDirection(windowPosition);
                currentMoveAnimation = newAnimation;
                var animation = newAnimation.AnimationGroupParameter.Character_Action;
                // Horizontal walks and runs may carry dialog. A draw of 1–10 uses the left dialog
                // block, 11–20 the right one, and anything higher keeps the content built with an
                // empty key. The block follows the draw alone, not the walking direction.
                if (animation == AnimationTag_Action.WalkAround_Left || animation == AnimationTag_Action.WalkAround_Left_Run ||
                    animation == AnimationTag_Action.WalkAround_Right || animation == AnimationTag_Action.WalkAround_Right_Run)
                {
                    var content = Parameter.TryGetDialogContentItem("", newAnimation, 0, -1, null);
                    var random = MathExtension.GetRandomValue(1, 100);
                    if (random <= 10)
                    {
                        content = Parameter.TryGetDialogContentItem("String_DialogBlock_WalkAround_Left", newAnimation, 2, 40, null);
                    }
                    else if (random <= 20)
                    {
                        content = Parameter.TryGetDialogContentItem("String_DialogBlock_WalkAround_Right", newAnimation, 2, 40, null);
                    }
                    MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.UpdateAnimationImmediately(content, false);
                }
                else
                {
                    // 觸發動作
                    MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.UpdateAnimationImmediately(newAnimation, false);
                }
                #endregion
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 用移動參數設定目前移動方向更新動畫
        /// </summary>
        /// <param name="moveParameters"></param>
        /// <param name="level"></param>
        /// <param name="isUpdateAnimation"></param>
        public void UpdateDirection(MoveParameters moveParameters, int level, bool isUpdateAnimation)
        {
            try
            {
                // Replaces any generated parameters with the caller's and applies their MoveDelay
                // to the timer at once.
                currentMoveParameters = moveParameters;
                MoveWindowTimer.Interval = TimeSpan.FromMilliseconds(currentMoveParameters.MoveDelay);
                // With isUpdateAnimation a new character event at the given level is played.
                // Without it the running animation is kept and only its frame delay changes, so
                // the speed can change without restarting the frames.
                if (isUpdateAnimation)
                {
                    #region 產生新動畫參數
                    // Unlike the event from GenNewDirection, this one carries the caller's level.
                    var newAnimation = new EventParameter
                    {
                        Level = level,
                        FrameDelay = currentMoveParameters.FrameDelay,
                        Repeat_Count = currentMoveParameters.RepeatTimes,
                        AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, currentMoveParameters.MoveDirection, 0)
                    };
                    #endregion

                    #region 觸發動作
                    MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.UpdateAnimationImmediately(newAnimation, false);
                    #endregion
                }
                else
                {
                    MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.frameDelay = currentMoveParameters.FrameDelay;
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// 當角色碰撞視窗到之後，開始隨機產生在新的方向
        /// </summary>
        public EventParameter GenNewDirection(WindowHelper.WindowPosition windowPosition)
        {
            var animation_Direction = new EventParameter();
            try
            {
                AnimationTag_Action animation = GenDirectionAnimation();
                // A random pick is made first and then replaced when the position names a side.
                // Left, Right, Top and Buttom force the matching straight walk, while Inside or
                // any other value keeps the random pick.
                if (windowPosition == WindowHelper.WindowPosition.Left)
                {
                    animation = AnimationTag_Action.WalkAround_Left;
                }
                else if (windowPosition == WindowHelper.WindowPosition.Right)
                {
                    animation = AnimationTag_Action.WalkAround_Right;
                }
                else if (windowPosition == WindowHelper.WindowPosition.Top)
                {
                    animation = AnimationTag_Action.WalkAround_Up;
                }
                else if (windowPosition == WindowHelper.WindowPosition.Buttom)
                {
                    animation = AnimationTag_Action.WalkAround_Down;
                }

                // Stored at once, so the tick uses these parameters even before the returned event
                // is played.
                currentMoveParameters = GenMoveParameters(animation);

                //interval must bigger than delay, or will cause block
                MoveWindowTimer.Interval = TimeSpan.FromMilliseconds(currentMoveParameters.MoveDelay);
                //Get the new animation parameter
                animation_Direction = new EventParameter
                {
                    FrameDelay = currentMoveParameters.FrameDelay,
                    Repeat_Count = currentMoveParameters.RepeatTimes,
                    AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, currentMoveParameters.MoveDirection, 0)
                };
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            // On an exception the default-constructed event is returned, and currentMoveParameters
            // may already have changed.
            return animation_Direction;
        }

        /// <summary>
        /// 產生角色行走的動畫
        /// </summary>
        /// <returns></returns>
        public AnimationTag_Action GenDirectionAnimation()
        {
            // Right is returned if the selection below throws.
            AnimationTag_Action WalkingDirectionAnimationTag = AnimationTag_Action.WalkAround_Right;
            try
            {
                List<AnimationTag_Action> filteredList = GetFiltered_WalkAroundList();
                // The index is drawn from 0 to Count - 1; the list is not empty because
                // GetFiltered_WalkAroundList falls back to the full list.
                int index = MathExtension.GetRandomValue(0, filteredList.Count - 1);
                WalkingDirectionAnimationTag = filteredList[index];
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return WalkingDirectionAnimationTag;
        }

        /// <summary>
        /// 取得篩選後可移動的方向品項
        /// </summary>
        /// <returns></returns>
        public List<AnimationTag_Action> GetFiltered_WalkAroundList()
        {
            // Falls back to the full WalkAroundList, including the run actions, when every side is
            // within the minimum distance or the calculation throws.
            List<AnimationTag_Action> filteredList = this.WalkAroundList;
            try
            {
                // Filled in the same order as WalkAroundList, minus the run actions.
                List<AnimationTag_Action> tempFilteredList = new List<AnimationTag_Action>();
                //overriding the property of the random list
                Rect Screen = DpiHelper.CurrentScreenRect(MainWindowViewModel.currentScreen);

                // Minimum free distance, a fraction of the shorter screen side; see
                // CalDistance_min.
                double minDistance = CalDistance_min(Parameter.WalkAround_minDistance_Ratio);
                Rect AnimationRange = new Rect(MainWindowViewModel.MainWindowViewModelHelper.Windows_Left, MainWindowViewModel.MainWindowViewModelHelper.Windows_Top,
                    MainWindowViewModel.MainWindowViewModelHelper.Windows_Width, MainWindowViewModel.MainWindowViewModelHelper.Windows_Height);

                // Gaps between the window and each screen edge. Example: a 1920×1080 screen at the
                // origin and a 200×200 window at (100, 500) give up 500, right 1620, down 380 and
                // left 100.
                double disUp = Math.Abs(AnimationRange.Top - Screen.Top);
                double disRight = Math.Abs(Screen.Right - AnimationRange.Right);
                double disDown = Math.Abs(Screen.Bottom - AnimationRange.Bottom);
                double disLeft = Math.Abs(AnimationRange.Left - Screen.Left);
                // A straight direction needs its own gap above the minimum, and a diagonal needs
                // both of its gaps. With a minimum of 108 the example keeps Up, RU, Right, RD and
                // Down and drops every left-going action. Run actions are never added here, so
                // they come only from the fallback list.
                if (disUp > minDistance) tempFilteredList.Add(AnimationTag_Action.WalkAround_Up);
                if (disUp > minDistance && disRight > minDistance) tempFilteredList.Add(AnimationTag_Action.WalkAround_RU);
                if (disRight > minDistance) tempFilteredList.Add(AnimationTag_Action.WalkAround_Right);
                if (disRight > minDistance && disDown > minDistance) tempFilteredList.Add(AnimationTag_Action.WalkAround_RD);
                if (disDown > minDistance) tempFilteredList.Add(AnimationTag_Action.WalkAround_Down);
                if (disLeft > minDistance && disDown > minDistance) tempFilteredList.Add(AnimationTag_Action.WalkAround_LD);
                if (disLeft > minDistance) tempFilteredList.Add(AnimationTag_Action.WalkAround_Left);
                if (disLeft > minDistance && disUp > minDistance) tempFilteredList.Add(AnimationTag_Action.WalkAround_LU);
                // An empty result is not returned; the full list is kept instead.
                if (tempFilteredList.Count != 0)
                {
                    filteredList = tempFilteredList;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return filteredList;
        }

        /// <summary>
        /// 取得移動動畫的移動參數
        /// </summary>
        /// <param name="animation"></param>
        /// <returns></returns>
        public MoveParameters GenMoveParameters(AnimationTag_Action animation)
        {
            MoveParameters moveParameters = new MoveParameters();
            try
            {
                // GetTarget then adds the source, target and distances measured from the current
                // window position.
                moveParameters = new MoveParameters(animation);
                //設定角色目標點座標
                moveParameters = GetTarget(moveParameters);
                // The chosen target is logged only in debug mode.
                if (RegistryHelper.isDebugMode)
                {
                    Logger.WriteLog(LogType.DEBUG_LOG, "Direction:{0}, Distance_X:{1}, Distance_Y:{2}, TargetPoint X:{3}, TargetPoint Y:{4}",
                    moveParameters.MoveDirection.ToString(),
                    moveParameters.Distance_X, moveParameters.Distance_Y, moveParameters.TargetPoint.X, moveParameters.TargetPoint.Y);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            // If construction or targeting throws, the default parameters are returned.
            return moveParameters;
        }
        /// <summary>
        /// Picks a target for the direction starting at the window's current top-left, and records
        /// SourcePoint, TargetPoint and the absolute X and Y distances between them.
        /// </summary>
        private MoveParameters GetTarget(MoveParameters moveParameters)
        {
            MoveParameters result = moveParameters;
            try
            {
                Double original_Left = MainWindowViewModel.MainWindowViewModelHelper.Windows_Left;
                Double original_Top = MainWindowViewModel.MainWindowViewModelHelper.Windows_Top;
                var currenScreenParameter = DpiHelper.CurrentScreenRect(MainWindowViewModel.currentScreen);
                Rect currentScreen = new Rect(currenScreenParameter.Left, currenScreenParameter.Top, currenScreenParameter.Width, currenScreenParameter.Height);
                Rect currentRect = new Rect(original_Left, original_Top,
                        MainWindowViewModel.MainWindowViewModelHelper.Windows_Width,
                        MainWindowViewModel.MainWindowViewModelHelper.Windows_Height);
                // A zero thickness makes the activity space exactly the top-left positions where
                // the whole window stays on screen; positive values would let it reach past the
                // edges by that much.
                Thickness limitedSize = new Thickness(0);
                // 設定角色允許活動的空間
                var activitySpace = GetBound(currentScreen, currentRect, limitedSize);
                // Positions are the window's top-left corner, matching the space returned by
                // GetBound.
                Point sourcePoint = new Point(original_Left, original_Top);
                Point targetPoint = new Point(original_Left, original_Top);
                // 取得移動方向的目標點隨機目標活動位置
                targetPoint = GenRandomTarget(moveParameters, sourcePoint, activitySpace);
                result.SourcePoint = sourcePoint;
                result.TargetPoint = targetPoint;
                // Distances keep magnitude only; the sign of the movement stays in the move
                // parameters.
                result.Distance_X = Math.Abs(targetPoint.X - sourcePoint.X);
                result.Distance_Y = Math.Abs(targetPoint.Y - sourcePoint.Y);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// 計算活動空間
        /// </summary>
        /// <param name="limtSpace"></param>
        /// <param name="item"></param>
        /// <param name="adjustSpace"></param>
        /// <returns></returns>
        private Rect GetBound(Rect limtSpace, Rect item, Thickness adjustSpace)
        {
            Rect result = new Rect();
            try
            {
                #region 角色可行動座標區域參數設定Start
                // Valid top-left positions: the limit shrunk by the item size, then grown by the
                // thickness on each side. Example: a 1920×1080 screen at the origin, a 200×200
                // window and zero thickness give (0, 0, 1720, 880). A window larger than the limit
                // gives a negative size, which Rect rejects; the exception is logged and an empty
                // Rect is returned.
                result = new Rect(limtSpace.Left - adjustSpace.Left,
                                    limtSpace.Top - adjustSpace.Top,
                                    limtSpace.Width - item.Width + adjustSpace.Left + adjustSpace.Right,
                                    limtSpace.Height - item.Height + adjustSpace.Top + adjustSpace.Bottom);
                #endregion
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// 取得隨機移動後的目標點, 目標點會落在activitySpace內, 且達到目標點的v1向量方向必須與初始移動方向v2一致
        /// </summary>
        /// <param name="moveParameters">移動參數</param>
        /// <param name="sourcePoint">初始座標點</param>
        /// <param name="activitySpace">可隨機活動範圍</param>
        /// <returns>(v1向量)隨機移動後的目標點</returns>
        private Point GenRandomTarget(MoveParameters moveParameters, Point sourcePoint, Rect activitySpace)
        {
            Point targetPoint = new Point(sourcePoint.X, sourcePoint.Y);
            try
            {
                // Kept only for directions the switch does not handle; every listed direction
                // replaces it.
                double maxRatio = 10; //放大係數，讓第一階段投射向量變長，可去到超出顯示範圍的位置，
                // The per-tick step serves as the direction, and the target is a whole multiple of
                // it, so the target lies on the line the character actually walks.
                Vector baseDirectionVector = new Vector(moveParameters.Left, moveParameters.Top);
                switch (moveParameters.MoveDirection)
                {
                    case AnimationTag_Action.WalkAround_Up:
                        // Straight moves: the number of steps to the edge is the distance along
                        // that axis divided by the step's component, e.g. 500 units to the top
                        // with a Y step of -5 give 100.
                        maxRatio = Math.Abs((sourcePoint - new Point(sourcePoint.X, activitySpace.Top)).Length / baseDirectionVector.Y);
                        break;
                    case AnimationTag_Action.WalkAround_RU:
                        // Diagonals take the smaller of the two axis ratios, so the target stops
                        // where the first edge is met.
                        maxRatio = GetVectorMaxRatio(baseDirectionVector, (sourcePoint - new Point(activitySpace.Right, sourcePoint.Y)).Length, (sourcePoint - new Point(sourcePoint.X, activitySpace.Top)).Length);
                        break;
                    case AnimationTag_Action.WalkAround_Right:
                    case AnimationTag_Action.WalkAround_Right_Run:
                        maxRatio = Math.Abs((sourcePoint - new Point(activitySpace.Right, sourcePoint.Y)).Length / baseDirectionVector.X);
                        break;
                    case AnimationTag_Action.WalkAround_RD:
                        maxRatio = GetVectorMaxRatio(baseDirectionVector, (sourcePoint - new Point(activitySpace.Right, sourcePoint.Y)).Length, (sourcePoint - new Point(sourcePoint.X, activitySpace.Bottom)).Length);
                        break;
                    case AnimationTag_Action.WalkAround_Down:
                        maxRatio = Math.Abs((sourcePoint - new Point(sourcePoint.X, activitySpace.Bottom)).Length / baseDirectionVector.Y);
                        break;
                    case AnimationTag_Action.WalkAround_LD:
                        maxRatio = GetVectorMaxRatio(baseDirectionVector, (sourcePoint - new Point(activitySpace.Left, sourcePoint.Y)).Length, (sourcePoint - new Point(sourcePoint.X, activitySpace.Bottom)).Length);
                        break;
                    case AnimationTag_Action.WalkAround_Left:
                    case AnimationTag_Action.WalkAround_Left_Run:
                        maxRatio = Math.Abs((sourcePoint - new Point(activitySpace.Left, sourcePoint.Y)).Length / baseDirectionVector.X);
                        break;
                    case AnimationTag_Action.WalkAround_LU:
                        maxRatio = GetVectorMaxRatio(baseDirectionVector, (sourcePoint - new Point(activitySpace.Left, sourcePoint.Y)).Length, (sourcePoint - new Point(sourcePoint.X, activitySpace.Top)).Length);
                        break;
                    default:
                        // Unlisted actions keep the default of 10 steps.
                        Logger.WriteLog(LogType.ERROR_LOG, "Invalid AnimationTag_Action : {0}, use the default maxRatio :{1}", moveParameters.MoveDirection.ToString(), maxRatio);
                        break;
                }
                //以上為計算本次轉換系數的正負無限射線交集上下界，由bound為正負無限集合(十字座標系)建立，可配合thickness改動可活動區域
                targetPoint = CalRandomTarget(baseDirectionVector, sourcePoint, maxRatio);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return targetPoint;
        }

        /// <summary>
        /// 尋找射線(向量終點)交集之下屆範圍檢查
        /// </summary>
        /// <param name="basedirection"></param>
        /// <param name="distanceMax_X"></param>
        /// <param name="distanceMax_Y"></param>
        /// <returns></returns>
        private double GetVectorMaxRatio(Vector basedirection, double distanceMax_X, double distanceMax_Y)
        {
            double result = 0;
            try
            {
                //移動軸必從起始點移動至可活動區域外的最大軸上下界交集，
                double ratioMax = Math.Abs(distanceMax_X / basedirection.X);
                double ratioMax2 = Math.Abs(distanceMax_Y / basedirection.Y);
                // Example: a step of (3, -3) with 600 units to the right edge and 300 to the top
                // gives ratios 200 and 100, so 100 steps, ending at the top edge.
                result = Math.Min(ratioMax, ratioMax2);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// 基於射線(向量終點)交集之下屆，產生本次目標活動位置(尋找向量在不同RATIO係數時與邊界交集之下界)
        /// </summary>
        /// <param name="baseDirectionVector"></param>
        /// <param name="sourcePoint"></param>
        /// <param name="maxRatio"></param>
        /// <returns></returns>
        private Point CalRandomTarget(Vector baseDirectionVector, Point sourcePoint, double maxRatio)
        {
            Point targetPoint = new Point();
            try
            {
                int ratioMin = 0;
                //目標參數自訂-最小移動距離權重
                double minDistance = CalDistance_min(Parameter.WalkAround_minDistance_Ratio);
                // ratioMin is the smallest step count. When one step is shorter than the minimum
                // distance it counts whole steps in that distance, e.g. a minimum of 108 and a
                // step length of 4 give 27. When the step is longer, the division is reversed.
                if (baseDirectionVector.Length < minDistance)
                {
                    ratioMin = (int)Math.Floor(minDistance / baseDirectionVector.Length);
                }
                else
                {
                    ratioMin = (int)Math.Floor(baseDirectionVector.Length / minDistance);
                }
                // Step counts are whole numbers, e.g. maxRatio 20.7 gives 20. A lower bound above
                // the upper bound is pulled down, e.g. 27 becomes 20, so the range is never
                // inverted.
                int ratioMax = (int)Math.Floor(maxRatio);
                if (ratioMin > ratioMax) ratioMin = ratioMax;
                //移動目標設定
                int ratio = ratioMax;
                // Draws below WalkAround_MaxDistance_Probability keep the full distance to the
                // edge; other draws pick a count between the bounds, e.g. with bounds 27 and 405
                // the ratio is either 405 or drawn from 27 to 405.
                if (MathExtension.GetRandomValue(1, 100) >= Parameter.WalkAround_MaxDistance_Probability)
                {
                    ratio = MathExtension.GetRandomValue(ratioMin, ratioMax);
                }
                // The target is the source plus ratio times the step, e.g. source (100, 500), step
                // (4, 0) and ratio 100 give (500, 500).
                targetPoint.X = sourcePoint.X + (ratio * baseDirectionVector).X;
                targetPoint.Y = sourcePoint.Y + (ratio * baseDirectionVector).Y;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return targetPoint;
        }

        /// <summary>
        /// 計算移動最小目標距離
        /// </summary>
        /// <param name="ratio"></param>
        /// <returns></returns>
        private double CalDistance_min(double ratio)
        {
            // The scaled WalkAround_minDistance is used only when the screen lookup throws.
            // Otherwise the result is the shorter screen side times the ratio, e.g. 1080 × 0.1 =
            // 108.
            double baseValue = Parameter.WalkAround_minDistance * MainWindowViewModel.MainWindowViewModelHelper.Scale;
            try
            {
                Rect currentScreen = DpiHelper.CurrentScreenRect(MainWindowViewModel.currentScreen);
                baseValue = Math.Min(currentScreen.Width, currentScreen.Height) * ratio;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return baseValue;
        }

        public MoveParameters Get_currentMoveParameters()
        {
            // The parameters the tick currently uses, as set by the last direction update.
            return currentMoveParameters;
        }

        /// <summary>
        /// 比對目前實際執行動畫與目前設定的移動參數
        /// </summary>
        /// <param name="currentAnimation"></param>
        /// <param name="currentMoveParameters"></param>
        /// <returns></returns>
        private bool MoveParameterCheck(AnimationTag_Action currentAnimation, MoveParameters currentMoveParameters)
        {
            bool result = false;
            try
            {
                // An exact match passes, and so do names that contain each other, e.g.
                // WalkAround_Right against WalkAround_Right_Run, so a walk and its run variant
                // count as consistent.
                if (currentMoveParameters.MoveDirection == currentAnimation)
                {
                    result = true;
                }
                else if (currentMoveParameters.MoveDirection.ToString().Contains(currentAnimation.ToString()) || currentAnimation.ToString().Contains(currentMoveParameters.MoveDirection.ToString()))
                {
                    Logger.WriteLog(LogType.DEBUG_LOG, "Current animation {0}, move direction : {1}. Name Contain each other. return true", currentAnimation, currentMoveParameters.MoveDirection);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            // False for any other pair and when the comparison throws.
            return result;
        }
    }
}
