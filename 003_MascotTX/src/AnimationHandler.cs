using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Mascot_TX
{
    /// <summary>
    /// Plays the animations of one layer frame by frame. An animation plays Repeat_Count + 1
    /// times (a negative count repeats until it is replaced) and ends early after TimeOut ms when
    /// that is above 0. Then the next queued animation of the layer plays, or else the normal one.
    /// The speech bubble shows each ContentItem of the animation over its StartFrame..EndFrame,
    /// counted over every frame played since the start, repeats included.
    /// </summary>
    public abstract class AnimationHandler : INotifyPropertyChanged, IDisposable
    {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Field

        /// <summary>
        /// The frame clock. ChangeFrame sets its Interval to the delay of the frame shown.
        /// </summary>
        public DispatcherTimer PlayAnimationFrameTimer;

        /// <summary>
        /// A fixed delay in ms for every frame; 0 uses each frame's own Delay. Each animation
        /// starts with its EventParameter.FrameDelay.
        /// </summary>
        public int frameDelay;

        private int SelectedIndex;
        /// <summary>
        /// Frames shown since the animation started, over all its repeats.
        /// </summary>
        private int playedFrameCount;
        /// <summary>
        /// Plays left after the current one; a negative value never runs out.
        /// </summary>
        private int remainingRepeatCount;
        private DateTime startTime;
        private ContentItem shownContentItem;
        private TaskCompletionSource<bool> playOnceTaskSource;
        /// <summary>
        /// Set while ChangeFrame runs. The override of AnimationHandler_Main calls
        /// Handle_PlayAnimationFrameTimer from its catch, which then returns at once: the broken
        /// frame is left and the next tick goes on, instead of recursing without end.
        /// </summary>
        private bool isChangingFrame;
        private bool disposedValue = false;

        #endregion Field

        /// <summary>
        /// Also creates the layer's queue in the library, which AddAnimationToQueue and
        /// GetNextAnimationFromQueue need.
        /// </summary>
        protected AnimationHandler(AnimationLayer layerKey, AnimationHelper animationLibraryHandler)
        {
            LayerKey = layerKey;
            AnimationLibraryHandler = animationLibraryHandler;
            AnimationLibraryHandler.AnimationQueue[LayerKey.ToString()] = new List<Animation_CombinedData>();
            _AnimationFrameList = new Animation_CombinedData();

            // Send is the highest dispatcher priority, so frame ticks run ahead of other queued UI
            // work. 41 ms applies only until the first ChangeFrame.
            this.PlayAnimationFrameTimer = new DispatcherTimer(DispatcherPriority.Send);
            this.PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(41);
            this.PlayAnimationFrameTimer.Tick += new EventHandler(PlayAnimationFrameTimer_Tick);
        }

        #region Property

        public AnimationLayer LayerKey { get; }

        public AnimationHelper AnimationLibraryHandler { get; }

        private Animation_CombinedData _AnimationFrameList;
        /// <summary>
        /// The animation playing, never null (null is ignored). Every set, the same animation
        /// included, notifies and calls AnimationFrameList_Changed.
        /// </summary>
        public Animation_CombinedData AnimationFrameList
        {
            get { return _AnimationFrameList; }
            set
            {
                if (value == null)
                    return;
                _AnimationFrameList = value;
                NotifyPropertyChanged("AnimationFrameList");
                AnimationFrameList_Changed(value);
            }
        }

        private ObservableCollection<AnimationFrame> _SelectedAnimationFrame;
        /// <summary>
        /// The frame group on screen.
        /// </summary>
        public ObservableCollection<AnimationFrame> SelectedAnimationFrame
        {
            get { return _SelectedAnimationFrame; }
            set
            {
                if (_SelectedAnimationFrame != value)
                {
                    _SelectedAnimationFrame = value;
                    NotifyPropertyChanged("SelectedAnimationFrame");
                }
            }
        }

        #endregion Property

        #region Method

        /// <summary>
        /// Shows the frame group at the index and sets how long it stays.
        /// </summary>
        public virtual void ChangeFrame(int selectedIndex)
        {
            try
            {
                if (AnimationFrameList.Frames.Count > selectedIndex)
                {
                    SelectedAnimationFrame = new ObservableCollection<AnimationFrame>(AnimationFrameList.Frames[selectedIndex]);
                }
                if (SelectedAnimationFrame != null)
                {
                    PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(frameDelay == 0 ? SelectedAnimationFrame[0].Delay : frameDelay);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Layer : " + LayerKey + ", Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Called on every change of AnimationFrameList with the new animation.
        /// </summary>
        public virtual void AnimationFrameList_Changed(Animation_CombinedData newAnimationFrameList)
        {
        }

        /// <summary>
        /// The tick: shows the next frame, loops while repeats remain, and ends the animation
        /// after its last play or its TimeOut.
        /// </summary>
        public void Handle_PlayAnimationFrameTimer()
        {
            if (isChangingFrame)
                return;
            try
            {
                EventParameter eventParameter = AnimationFrameList.Event_Parameter;
                int nextIndex = SelectedIndex + 1;
                bool isTimeOut = eventParameter.TimeOut > 0 && (DateTime.Now - startTime).TotalMilliseconds >= eventParameter.TimeOut;
                if (isTimeOut || (nextIndex >= AnimationFrameList.Frames.Count && remainingRepeatCount == 0))
                {
                    PlayNextAnimation();
                    return;
                }
                if (nextIndex >= AnimationFrameList.Frames.Count)
                {
                    nextIndex = 0;
                    if (remainingRepeatCount > 0)
                        remainingRepeatCount--;
                }
                SelectedIndex = nextIndex;
                playedFrameCount++;
                ShowFrame(nextIndex);
            }
            catch (Exception ex)
            {
                Logger.log_error("Layer : " + LayerKey + ", Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Loads the animation and plays it from frame 0 when its level is not below the level of
        /// the animation playing, or isForceUpdate is set; otherwise it is queued. Returns true
        /// when it started.
        /// </summary>
        public bool UpdateAnimationImmediately(EventParameter eventParameter, bool isForceUpdate = false)
        {
            return PlayOrQueue(new Animation_CombinedData(eventParameter), isForceUpdate);
        }

        /// <summary>
        /// As above; the item's ContentList is shown in the speech bubble while it plays.
        /// </summary>
        public bool UpdateAnimationImmediately(DialogContentItem dialogContentItem, bool isForceUpdate = false)
        {
            return PlayOrQueue(new Animation_CombinedData(new EventParameter(dialogContentItem)) { DialogContent = dialogContentItem }, isForceUpdate);
        }

        /// <summary>
        /// Plays the animation at once whatever its level. The Task completes when the animation
        /// ends or another one replaces it, with false when it could not start. size is not used
        /// by this player.
        /// </summary>
        public Task PlayOnce(EventParameter eventParameter, System.Drawing.Size size)
        {
            // Continuations run later, so the awaiting code never runs inside the frame change.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (UpdateAnimationImmediately(eventParameter, true))
                playOnceTaskSource = taskSource;
            else
                taskSource.SetResult(false);
            return taskSource.Task;
        }

        #endregion Method

        #region Internal Method

        private void PlayAnimationFrameTimer_Tick(object sender, EventArgs e)
        {
            Handle_PlayAnimationFrameTimer();
        }

        private bool PlayOrQueue(Animation_CombinedData animation, bool isForceUpdate)
        {
            try
            {
                // A stopped player has nothing playing, so nothing waits for it.
                if (!isForceUpdate && PlayAnimationFrameTimer.IsEnabled && animation.Event_Parameter.Level < AnimationFrameList.Event_Parameter.Level)
                {
                    AnimationLibraryHandler.AddAnimationToQueue(LayerKey, animation.Event_Parameter);
                    // The queue keeps only the EventParameter; the bubble text goes along with it.
                    Animation_CombinedData queued = AnimationLibraryHandler.AnimationQueue[LayerKey.ToString()].FirstOrDefault(a => a.Event_Parameter == animation.Event_Parameter);
                    if (queued != null)
                        queued.DialogContent = animation.DialogContent;
                    return false;
                }
                return StartAnimation(AnimationLibraryHandler.GetAnimation_Combined(animation));
            }
            catch (Exception ex)
            {
                Logger.log_error("Layer : " + LayerKey + ", Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
                return false;
            }
        }

        /// <summary>
        /// Starts the animation from frame 0. A failed load (null) or an animation with no frames
        /// leaves the current animation playing.
        /// </summary>
        private bool StartAnimation(Animation_CombinedData animation)
        {
            if (animation == null || animation.Frames.Count == 0)
            {
                Logger.WriteLog(LogType.WARNING_LOG, "Layer : {0}, no frames to play : {1}", LayerKey,
                    animation == null ? "null" : animation.Event_Parameter.AnimationGroupParameter.Character_Action.ToString());
                return false;
            }
            StopAnimation();
            frameDelay = animation.Event_Parameter.FrameDelay;
            remainingRepeatCount = animation.Event_Parameter.Repeat_Count;
            playedFrameCount = 0;
            startTime = DateTime.Now;
            SelectedIndex = 0;
            AnimationFrameList = animation;
            ShowFrame(0);
            PlayAnimationFrameTimer.Start();
            return true;
        }

        /// <summary>
        /// Ends the animation and plays the next queued one, or else the normal one. When neither
        /// has frames, the last frame stays on screen.
        /// </summary>
        private void PlayNextAnimation()
        {
            StopAnimation();
            StartAnimation(AnimationLibraryHandler.GetNextAnimationFromQueue(LayerKey) ?? AnimationLibraryHandler.GetNormalAnimation(LayerKey));
        }

        /// <summary>
        /// Stops the timer, hides the bubble and completes a pending PlayOnce.
        /// </summary>
        private void StopAnimation()
        {
            PlayAnimationFrameTimer.Stop();
            SetDialogBlock(null);
            playOnceTaskSource?.TrySetResult(true);
            playOnceTaskSource = null;
        }

        private void ShowFrame(int index)
        {
            // A frame change can start another animation (a wall hit), which shows its own frame
            // inside this one.
            bool isOuterChangingFrame = isChangingFrame;
            isChangingFrame = true;
            try
            {
                ChangeFrame(index);
            }
            finally
            {
                isChangingFrame = isOuterChangingFrame;
            }
            // The first ContentItem whose range holds the played frame is shown; none hides it.
            SetDialogBlock(AnimationFrameList.DialogContent?.ContentList?.FirstOrDefault(c =>
                c.StartFrame <= playedFrameCount && (c.EndFrame < 0 || playedFrameCount <= c.EndFrame)));
        }

        /// <summary>
        /// Shows the text in the speech bubble, or hides it for null. The bubble window is made
        /// when it is first needed (MainWindow closes and drops it), but not while the mascot is
        /// hidden, and one with canShow false stays hidden.
        /// </summary>
        private void SetDialogBlock(ContentItem contentItem)
        {
            try
            {
                if (contentItem == shownContentItem)
                    return;
                shownContentItem = contentItem;

                MainWindowViewModel viewModel = MainWindowViewModel.MainWindowViewModelHelper;
                if (contentItem == null)
                {
                    viewModel.dialogBlockWindow?.UpdateText(new ContentItem(""));
                    return;
                }
                if (viewModel.dialogBlockWindow == null)
                {
                    if (MainWindow.tempWindow == null || MainWindow.tempWindow.IsVisible == false)
                        return;
                    viewModel.dialogBlockWindow = new DialogBlockWindow(viewModel.Scale);
                    viewModel.dialogBlockWindow.Owner = MainWindow.tempWindow;
                    viewModel.dialogBlockWindow.UpdateFontFamily(viewModel.FontFamily);
                    viewModel.dialogBlockWindow.Loaded += new RoutedEventHandler(DialogBlockWindow_Loaded);
                }
                if (viewModel.dialogBlockWindow.canShow)
                {
                    viewModel.dialogBlockWindow.UpdateText(contentItem);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Layer : " + LayerKey + ", Error : " + ex.ToString(), logLVL: 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// The bubble's own Loaded handler runs first and hides it, so the text shown is put back.
        /// </summary>
        private void DialogBlockWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (shownContentItem != null && ((DialogBlockWindow)sender).canShow)
            {
                ((DialogBlockWindow)sender).UpdateText(shownContentItem);
            }
        }

        #endregion Internal Method

        #region IDisposable Support

        /// <summary>
        /// Stops the timer and unhooks it; a pending PlayOnce completes.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    PlayAnimationFrameTimer.Stop();
                    PlayAnimationFrameTimer.Tick -= new EventHandler(PlayAnimationFrameTimer_Tick);
                    playOnceTaskSource?.TrySetResult(false);
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
