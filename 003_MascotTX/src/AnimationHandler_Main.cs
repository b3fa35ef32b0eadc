/*
 * Drives frame stepping for the main animation layer. ChangeFrame is called with the next index on
 * each tick. It moves the mascot window by the difference in per-frame offsets, swaps in the new
 * frame set and resets the frame timer interval. While a walk runs on the Character layer and the
 * window reaches a screen side, the window either jumps to a random spot on a random screen or
 * plays a hit-the-wall dialog. Action_ScreenLoop wraps a window that has left the visible area to
 * the opposite edge and restarts the walk. Every animation change restarts the looping sound, and
 * window position is written straight into MainWindowViewModel's shared helper.
 */
using FanSpeed;
using PowerNotifyLibrary;
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Windows;
using static Mascot_TX.WindowHelper;

namespace Mascot_TX
{
    public class AnimationHandler_Main : AnimationHandler
    {
        /// <summary>
        /// Guards Dispose so the sound player is released and the base is called only once.
        /// </summary>
        private bool _disposed;
        public AnimationHandler_Main(AnimationLayer layerKey, AnimationHelper animationLibraryHandler) : base(layerKey, animationLibraryHandler)
        {
        }
        /// <summary>
        /// Looping player for the current animation's sound; PlaySound replaces it on each
        /// animation change and Dispose(true) releases it.
        /// </summary>
        private System.Media.SoundPlayer _AnimationSound = new System.Media.SoundPlayer();

        /// <summary>
        /// The setter raises a change notification only when a different player is assigned.
        /// </summary>
        public SoundPlayer AnimationSound
        {
            get
            {
                return _AnimationSound;
            }
            set
            {
                if (_AnimationSound != value)
                {
                    _AnimationSound = value;
                    NotifyPropertyChanged("AnimationSound");
                }
            }
        }

        /// <summary>
        /// Show the frame at the given index and move the window by its offset
        /// </summary>
        public override void ChangeFrame(int _SelectedIndex)
        {
            try
            {
                // An index at or past the frame count skips the move and the frame swap, but the
                // timer interval below is still reset from the previously selected frame.
                if (AnimationFrameList.Frames.Count > _SelectedIndex)
                {
                    #region Calculate new position
                    // Stays default when no move is computed, and the wall check below then reads
                    // the side from this default.
                    NewWindowPostion new_Window = new NewWindowPostion();
                    // Copies the frame's layer list into a new collection, so
                    // SelectedAnimationFrame does not share the stored list.
                    ObservableCollection<AnimationFrame> temp_Animation_Frames = new ObservableCollection<AnimationFrame>(AnimationFrameList.Frames[_SelectedIndex]);
                    System.Windows.Size offsetSize = new System.Windows.Size(0, 0);

                    // Index 0 starts a new pass. Instead of a frame-to-frame difference it applies
                    // the animation's Repeat_Offset once per pass, so a walk keeps advancing
                    // across repeats.
                    if (_SelectedIndex == 0)
                    {
                        #region Repeat set offset
                        // No move happens while the window is held or while frameDelay overrides
                        // the per-frame timing.
                        if ((AnimationFrameList.Animation_Parameter.Repeat_Offset_X != 0 || AnimationFrameList.Animation_Parameter.Repeat_Offset_Y != 0)
                            && frameDelay == 0
                            && MainWindow.isHold == false)
                        {
                            // Offsets are unscaled. For example, Repeat_Offset_X 8 at Scale 1.5
                            // shifts the window by 12.
                            double X = AnimationFrameList.Animation_Parameter.Repeat_Offset_X * MainWindowViewModel.MainWindowViewModelHelper.Scale;
                            double Y = (AnimationFrameList.Animation_Parameter.Repeat_Offset_Y) * MainWindowViewModel.MainWindowViewModelHelper.Scale;
                            new_Window = CalculateNewPosition(X, Y, offsetSize, MainWindow.tempWindow, MainWindowViewModel.currentScreen);
                            // Writes only when the value differs, so an unchanged coordinate
                            // causes no property write on the view model.
                            if (MainWindowViewModel.MainWindowViewModelHelper.Windows_Left != new_Window.X)
                            {
                                MainWindowViewModel.MainWindowViewModelHelper.Windows_Left = new_Window.X;
                            }
                            if (MainWindowViewModel.MainWindowViewModelHelper.Windows_Top != new_Window.Y)
                            {
                                MainWindowViewModel.MainWindowViewModelHelper.Windows_Top = new_Window.Y;
                            }
                        }
                        #endregion
                        else
                        {
                            // Without a repeat offset, the helper's UpdateWindowMaxSize is called
                            // at the start of each pass instead of moving.
                            MainWindowViewModel.MainWindowViewModelHelper.UpdateWindowMaxSize(0, false, false);
                        }
                    }
                    else
                    {
                        // The offset is the change in the first layer's window position between
                        // the new frame and the one being replaced, times Scale. For example,
                        // Window_X 10 after 4 at Scale 1.5 gives 9. SelectedAnimationFrame still
                        // holds the old frame here, so this must run before the assignment below.
                        double currentOffsetX = MainWindowViewModel.MainWindowViewModelHelper.Scale * (AnimationFrameList.Frames[_SelectedIndex][0].Window_X - SelectedAnimationFrame[0].Window_X);
                        double currentOffsetY = MainWindowViewModel.MainWindowViewModelHelper.Scale * (AnimationFrameList.Frames[_SelectedIndex][0].Window_Y - SelectedAnimationFrame[0].Window_Y);
                        if (currentOffsetX != 0 || currentOffsetY != 0)
                        {
                            if (frameDelay == 0
                                && MainWindow.isHold == false)
                            {
                                new_Window = CalculateNewPosition(
                                    currentOffsetX,
                                    currentOffsetY,
                                    offsetSize,
                                    MainWindow.tempWindow,
                                    MainWindowViewModel.currentScreen);
                                if (MainWindowViewModel.MainWindowViewModelHelper.Windows_Left != new_Window.X)
                                {
                                    MainWindowViewModel.MainWindowViewModelHelper.Windows_Left = new_Window.X;
                                }
                                if (MainWindowViewModel.MainWindowViewModelHelper.Windows_Top != new_Window.Y)
                                {
                                    MainWindowViewModel.MainWindowViewModelHelper.Windows_Top = new_Window.Y;
                                }
                            }
                        }
                    }

                    #endregion

                    // From here on the new frame is current, and the interval below reads its
                    // Delay.
                    SelectedAnimationFrame = temp_Animation_Frames;
                    AnimationTag_Action character_Action = AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;

                    // Wall handling applies only to the Character layer while its frame timer
                    // runs.
                    if (LayerKey == AnimationLayer.Character && PlayAnimationFrameTimer.IsEnabled == true)
                    {
                        if (character_Action == AnimationTag_Action.Walk_Left || character_Action == AnimationTag_Action.Walk_Right)
                        {
                            if (MainWindow.isHold == false)
                            {
                                if (new_Window.WindowSide_X == WindowPosition.Left || new_Window.WindowSide_X == WindowPosition.Right)
                                {
                                    // Yields a value in 0..99. Below 80 the mascot jumps to a
                                    // random screen. Debug mode disables that branch, so every
                                    // value, all being below 100, goes to the hit-wall branch.
                                    int randomValue = Enumerable.Range(0, 100).OrderBy(n => n * n * (new Random()).Next()).First();
                                    if (randomValue < 80 && MainWindowViewModel.MainWindowViewModelHelper.isDebugMode == false)
                                    {
                                        Action_Screen_RandomDisplay(new_Window.WindowSide_X);
                                    }
                                    else if (randomValue < 100)
                                    {
                                        // Shows the dialog for that side, then pulls the window
                                        // back inside with WindowPosition_Correction.
                                        Action_HitWall(new_Window.WindowSide_X);
                                        WindowPosition_Correction(new_Window.WindowSide_X);
                                    }
                                }
                            }

                        }
                    }
                }
                // Null until a frame has been selected, so an out-of-range first call leaves the
                // interval untouched.
                if (SelectedAnimationFrame != null)
                {
                    // A nonzero frameDelay, in milliseconds, overrides each frame's own Delay.
                    if (frameDelay == 0)
                    {
                        PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(SelectedAnimationFrame[0].Delay);
                    }
                    else
                    {
                        PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(frameDelay);
                    }
                }
            }
            catch (Exception ex)
            {
                // After logging, Handle_PlayAnimationFrameTimer is called; the timer interval is
                // not reset on this path.
                Logger.log_error("Layer : " + LayerKey + ", Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
                Handle_PlayAnimationFrameTimer();
            }
        }

        /// <summary>
        /// Wraps a window that has left the visible area to the other side and restarts the walk in
        /// the same direction with Repeat_Count 3. With isMultiScreen the check covers all screens,
        /// and the target is the rectangle Point_WindowSide returns for the opposite side.
        /// Otherwise only the current screen's working area is used. Nothing happens while the
        /// window is held.
        /// </summary>
        public void Action_ScreenLoop(bool isMultiScreen)
        {
            try
            {
                // Window bounds are truncated to whole pixels for the System.Drawing checks.
                System.Drawing.Point point = new System.Drawing.Point((int)MainWindow.tempWindow.Left, (int)MainWindow.tempWindow.Top);
                System.Drawing.Size windowSize = new System.Drawing.Size((int)MainWindow.tempWindow.Width, (int)MainWindow.tempWindow.Height);

                if (isMultiScreen)
                {
                    if (IsOnScreen(point, windowSize) == false && MainWindow.isHold == false)
                    {
                        EventParameter eventParameter = new EventParameter()
                        {
                            Repeat_Count = 3
                        };
                        eventParameter.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character);
                        #region Go to neighbor screen

                        // If the side is neither Left nor Right, the window is not moved, but the
                        // event is still sent with the action left as the new AnimationGroup set
                        // it.
                        WindowPosition currentWindowPosition = WindowSide_Multi(point, windowSize);
                        if (currentWindowPosition == WindowPosition.Left)
                        {
                            Rectangle rectangle = Point_WindowSide(WindowPosition.Right);
                            // Leaving to the left puts the window just past the right edge of the
                            // right-side rectangle, so walking left carries it back in.
                            MainWindowViewModel.MainWindowViewModelHelper.Windows_Left = rectangle.X + rectangle.Width;
                            // Top is clamped into the rectangle's vertical span. Above it, the
                            // window snaps to the top; below it, the window's bottom is aligned
                            // with the rectangle's bottom. For example, Y 0, Height 1080,
                            // Windows_Height 200 and Top 1200 give 880.
                            if (MainWindowViewModel.MainWindowViewModelHelper.Windows_Top < rectangle.Y)
                            {
                                MainWindowViewModel.MainWindowViewModelHelper.Windows_Top = rectangle.Y;
                            }
                            else if (MainWindowViewModel.MainWindowViewModelHelper.Windows_Top > rectangle.Y + rectangle.Height)
                            {
                                MainWindowViewModel.MainWindowViewModelHelper.Windows_Top = rectangle.Y + rectangle.Height - MainWindowViewModel.MainWindowViewModelHelper.Windows_Height;
                            }
                            eventParameter.AnimationGroupParameter.Character_Action = AnimationTag_Action.Walk_Left;
                        }
                        else if (currentWindowPosition == WindowPosition.Right)
                        {
                            Rectangle rectangle = Point_WindowSide(WindowPosition.Left);
                            // This is the mirror case: the window's right edge touches the left
                            // rectangle's left edge, and it walks right.
                            MainWindowViewModel.MainWindowViewModelHelper.Windows_Left = rectangle.X - MainWindowViewModel.MainWindowViewModelHelper.Windows_Width;
                            if (MainWindowViewModel.MainWindowViewModelHelper.Windows_Top < rectangle.Y)
                            {
                                MainWindowViewModel.MainWindowViewModelHelper.Windows_Top = rectangle.Y;
                            }
                            else if (MainWindowViewModel.MainWindowViewModelHelper.Windows_Top > rectangle.Y + rectangle.Height)
                            {
                                MainWindowViewModel.MainWindowViewModelHelper.Windows_Top = rectangle.Y + rectangle.Height - MainWindowViewModel.MainWindowViewModelHelper.Windows_Height;
                            }
                            eventParameter.AnimationGroupParameter.Character_Action = AnimationTag_Action.Walk_Right;
                        }
                        #endregion
                        UpdateAnimationImmediately(eventParameter);
                    }
                }
                else
                {
                    if (IsOnScreen(point, windowSize, MainWindowViewModel.currentScreen.screen) == false && MainWindow.isHold == false)
                    {
                        EventParameter eventParameter = new EventParameter()
                        {
                            Repeat_Count = 3
                        };
                        eventParameter.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character);
                        #region Go to neighbor screen

                        WindowPosition currentWindowPosition = WindowSide(point, windowSize, MainWindowViewModel.currentScreen);
                        if (currentWindowPosition == WindowPosition.Left)
                        {
                            // On a single screen, the window re-enters from the right edge of the
                            // same screen's working area.
                            MainWindowViewModel.MainWindowViewModelHelper.Windows_Left = MainWindowViewModel.currentScreen.screen.WorkingArea.X + MainWindowViewModel.currentScreen.screen.WorkingArea.Width;
                            eventParameter.AnimationGroupParameter.Character_Action = AnimationTag_Action.Walk_Left;
                        }
                        else if (currentWindowPosition == WindowPosition.Right)
                        {
                            // The +50 leaves the window's rightmost 50 pixels already inside the
                            // working area.
                            MainWindowViewModel.MainWindowViewModelHelper.Windows_Left = MainWindowViewModel.currentScreen.screen.WorkingArea.X - MainWindowViewModel.MainWindowViewModelHelper.Windows_Width + 50;
                            eventParameter.AnimationGroupParameter.Character_Action = AnimationTag_Action.Walk_Right;
                        }
                        #endregion
                        UpdateAnimationImmediately(eventParameter);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.log_error("Layer : " + LayerKey + ", Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// As async void, this is not awaited by callers such as ChangeFrame; the try block catches
        /// errors both before and after the await. It corrects the position, plays the end
        /// animation once, moves the window to a random point on a randomly chosen screen, then
        /// plays the start animation there.
        /// </summary>
        public async void Action_Screen_RandomDisplay(WindowHelper.WindowPosition windowSide)
        {
            try
            {
                WindowPosition_Correction(windowSide);
                await PlayOnce(Parameter.EventAnimation_End, System.Drawing.Size.Empty);

                #region Screen Random Display
                // The 0..99 value modulo the screen count picks an index; with two screens, 37
                // selects screen 1.
                int randomValue = Enumerable.Range(0, 100).OrderBy(n => n * n * (new Random()).Next()).First() % System.Windows.Forms.Screen.AllScreens.Count();
                var random_Screen = System.Windows.Forms.Screen.AllScreens[randomValue];
                System.Drawing.Point point = new System.Drawing.Point((int)MainWindow.tempWindow.Left, (int)MainWindow.tempWindow.Top);
                System.Drawing.Size windowSize = new System.Drawing.Size((int)MainWindow.tempWindow.Width, (int)MainWindow.tempWindow.Height);
                Rectangle windowRectangle = new Rectangle(point, windowSize);

                // The position is computed with the DPI scale of the screen being left; the new
                // screen's DPI is read only after the move, from the window itself.
                System.Drawing.Point random_position = Random_Position(random_Screen, windowRectangle, MainWindowViewModel.currentScreen.mDpiScale);
                MainWindowViewModel.MainWindowViewModelHelper.Windows_Left = random_position.X;
                MainWindowViewModel.MainWindowViewModelHelper.Windows_Top = random_position.Y;
                // Later IsOnScreen and WindowSide checks in Action_ScreenLoop read currentScreen,
                // so it must point at the new screen.
                MainWindowViewModel.currentScreen.screen = random_Screen;
                MainWindowViewModel.currentScreen.mDpiScale = System.Windows.Media.VisualTreeHelper.GetDpi(MainWindow.tempWindow);
                #endregion
                UpdateAnimationImmediately(Parameter.EventAnimation_Start);
            }
            catch (Exception ex)
            {
                Logger.log_error("Layer : " + LayerKey + ", Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// Plays the left or right hit-the-wall dialog; any other side does nothing.
        /// </summary>
        public void Action_HitWall(WindowHelper.WindowPosition windowSide)
        {
            try
            {
                if (windowSide == WindowPosition.Left)
                {
                    UpdateAnimationImmediately(Parameter.EventAnimation_HitTheWall_Left_Dialog);
                }
                else if (windowSide == WindowPosition.Right)
                {
                    UpdateAnimationImmediately(Parameter.EventAnimation_HitTheWall_Right_Dialog);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Layer : " + LayerKey + ", Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Action for every character animation change
        /// </summary>
        public override void AnimationFrameList_Changed(Animation_CombinedData newAnimationFrameList)
        {
            try
            {
                // Each change restarts the sound, so an animation with no sound file silences the
                // previous loop.
                PlaySound(animation_CombinedData: newAnimationFrameList);
            }
            catch (Exception ex)
            {
                Logger.log_error("Layer : " + LayerKey + ", Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
            }

        }

        /// <summary>
        /// Play the animation sound
        /// </summary>
        private void PlaySound(Animation_CombinedData animation_CombinedData)
        {
            try
            {
                // Stopping first means a muted app, or an animation without sound, still ends the
                // previous loop.
                AnimationSound.Stop();

                #region Resume Mute
                // MuteOriginalStatus holds a saved master mute state. It is restored and cleared
                // on the first animation that is not Alarm, so the override lasts only while Alarm
                // animations run.
                if (MainWindowViewModel.MainWindowViewModelHelper.MuteOriginalStatus != null && animation_CombinedData.Event_Parameter.AnimationGroupParameter.Character_Action != AnimationTag_Action.Alarm)
                {
                    SoundHelper.SetMasterVolumeMute(MainWindowViewModel.MainWindowViewModelHelper.MuteOriginalStatus == true);
                    MainWindowViewModel.MainWindowViewModelHelper.MuteOriginalStatus = null;
                }
                #endregion
                if (MainWindowViewModel.MainWindowViewModelHelper.isMute == true)
                {
                    Logger.log_trace("App is muted", MethodBase.GetCurrentMethod());
                    return;
                }

                // A value containing a backslash is played from disk; any other value is matched
                // as the suffix of an embedded resource name.
                string sound_File = FilePathHelper.GetSoundPath(LayerKey, animation_CombinedData.Event_Parameter);
                if (!string.IsNullOrWhiteSpace(sound_File))
                {
                    if (sound_File.Contains(@"\"))
                    {
                        AnimationSound = new System.Media.SoundPlayer(sound_File);
                        // Loops until the next PlaySound call stops it.
                        AnimationSound.PlayLooping();
                    }
                    else
                    {
                        Assembly _assembly = Assembly.GetExecutingAssembly();
                        // Single throws unless exactly one resource name ends with the value; the
                        // exception is logged and nothing plays.
                        string resourceName = _assembly.GetManifestResourceNames().Single(str => str.EndsWith(sound_File));

                        using (Stream stream = _assembly.GetManifestResourceStream(resourceName))
                        {
                            AnimationSound = new System.Media.SoundPlayer(stream);
                            AnimationSound.PlayLooping();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Layer : " + LayerKey + ", Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Update animation to the normal animation
        /// </summary>
        public void SetNextAnimation(int level, AnimationTag_Action animationTag_Action = AnimationTag_Action.none, bool isForceUpdate = false)
        {
            try
            {
                var currentAction = AnimationFrameList.Event_Parameter.AnimationGroupParameter.Character_Action;
                if (animationTag_Action == AnimationTag_Action.none || currentAction == animationTag_Action)
                {
                    var newAnimation = AnimationLibraryHandler.GetNormalAnimation(LayerKey);
                    // Level is written both to the new event and to the current animation's event
                    // before UpdateAnimationImmediately receives isForceUpdate.
                    newAnimation.Event_Parameter.Level = level;

                    // An animation with no frames is never switched to, so the current one keeps
                    // playing.
                    if (newAnimation.Frames.Count != 0)
                    {
                        AnimationFrameList.Event_Parameter.Level = level;
                        UpdateAnimationImmediately(newAnimation.Event_Parameter, isForceUpdate);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// The finalizer path releases no managed objects; it only marks disposal and runs the base
        /// with disposing false.
        /// </summary>
        ~AnimationHandler_Main()
        {
            Dispose(false);
        }
        /// <summary>
        /// Dispose(true) disposes and clears the sound player; the flag makes later calls return at
        /// once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                _AnimationSound.Dispose();
                _AnimationSound = null;
            }

            _disposed = true;

            // Call base class implementation.
            base.Dispose(disposing);
        }

    }
}
