/*
 * Plays a frame-by-frame animation with a dispatcher timer on the UI thread and exposes the
 * current frame as an observable collection for the XAML to display. Setting AnimationData copies
 * its Character_Action into AnimationTag. In auto-start mode a new tag makes UpdateAnimation fetch
 * combined data from the shared animation library and restart at frame 0. Each tick advances
 * SelectedIndex, whose setter calls ChangeFrame to publish that frame and set the wait before the
 * next tick. Loop play wraps to frame 0, while OneTime play stops the timer and raises
 * AnimationEndEventHandler; Dispose stops and unhooks the timer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace Mascot_TX
{
    /// <summary>
    /// Interaction logic for AnimationUserControl.xaml
    /// </summary>
    public partial class AnimationUserControl : System.Windows.Controls.UserControl,INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The timer runs at Send priority with a 41 ms starting interval; ChangeFrame replaces the
        /// interval for each frame shown.
        /// </summary>
        public AnimationUserControl()
        {
            InitializeComponent();
            this.PlayAnimationFrameTimer = new DispatcherTimer(DispatcherPriority.Send);
            this.PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(41);
            this.PlayAnimationFrameTimer.Tick += new EventHandler(UpdateAnimationFrame);
        }
        /// <summary>
        /// Sets isAutoStart explicitly; the parameterless constructor leaves it at its registered
        /// default of true.
        /// </summary>
        public AnimationUserControl(Boolean _isAutoStart)
        {
            this.isAutoStart = _isAutoStart;
            InitializeComponent();
            this.PlayAnimationFrameTimer = new DispatcherTimer(DispatcherPriority.Send);
            this.PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(41);
            this.PlayAnimationFrameTimer.Tick += new EventHandler(UpdateAnimationFrame);
        }

        #region Event binding

        /// <summary>
        /// A public delegate field rather than an event; UpdateAnimationFrame invokes it once when
        /// a OneTime animation passes its last frame, and Dispose clears it.
        /// </summary>
        public EventHandler AnimationEndEventHandler;

        #endregion

        #region Basic function

        /// <summary>
        /// UIPropertyMetadata makes auto-start the default (true). No change callback is
        /// registered, so switching it on later does not by itself load the current tag.
        /// </summary>
        public static DependencyProperty isAutoStartProperty =
            DependencyProperty.Register("isAutoStart", typeof(Boolean), typeof(AnimationUserControl), new UIPropertyMetadata(true));

        /// <summary>
        /// 設定是否啟用自動播放模式
        /// 注意 : 如果設成自動播放模式，AnimationTag必須一開始設定時就指定動畫，否則無法作用
        /// </summary>
        public Boolean isAutoStart
        {
            get { return (Boolean)GetValue(isAutoStartProperty); }
            set { SetValue(isAutoStartProperty, value); }
        }

        

        /// <summary>
        /// Loop is the first member, so a PlayType that is never assigned plays in a loop.
        /// </summary>
        public enum AnimationPlayType
        {
            Loop,
            OneTime
        }

        /// <summary>
        /// Created in each constructor and set to null by Dispose.
        /// </summary>
        private DispatcherTimer PlayAnimationFrameTimer;

        /// <summary>
        /// 1.5.0 顯示 Frame Delay 時間，單位 ms , 設為0 會依照Frame 原本資料來播放
        /// </summary>
        public int frameDelay;

        //Idea of UI : 動畫檢視器，由外部Call動畫，動畫Play一次就結束，如果要一直重複就要再Call動畫
        /// <summary>
        /// 設定動畫播放類型
        /// </summary>
        public AnimationPlayType PlayType;

        #endregion

        #region AnimationTags
        /// <summary>
        /// The change callback acts only in auto-start mode and ignores AnimationTag_Action.none,
        /// so setting none neither stops nor clears the current animation.
        /// </summary>
        public static DependencyProperty AnimationTagProperty =
            DependencyProperty.Register("AnimationTag", typeof(AnimationTag_Action), typeof(AnimationUserControl), new PropertyMetadata(OnAnimationTagChangedCallBack));
        /// <summary>
        /// 設定AnimationTag
        /// 注意 : 如果設成自動播放模式，AnimationTag必須一開始設定時就指定動畫，否則無法作用
        /// </summary>
        public AnimationTag_Action AnimationTag
        {
            get { return (AnimationTag_Action)GetValue(AnimationTagProperty); }
            set { SetValue(AnimationTagProperty, value); }
        }

        private static void OnAnimationTagChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AnimationUserControl _AnimationUserControl = (AnimationUserControl)sender;
            if(_AnimationUserControl != null)
            {
                if(_AnimationUserControl.isAutoStart == true)
                {
                    // 如果 : 有啟用自動播放模式
                    if (_AnimationUserControl.AnimationTag != AnimationTag_Action.none)
                    {
                        // 如果是未知動畫，則略過更新
                        _AnimationUserControl.UpdateAnimation(_AnimationUserControl.AnimationTag);
                    }
                }
            }
        }

        #endregion

        #region Property Notification

        /// <summary>
        /// The change callback writes the data's Character_Action into AnimationTag when it differs
        /// from the current tag, so in auto-start mode assigning data leads to a fresh library
        /// lookup for that action.
        /// </summary>
        public static DependencyProperty AnimationDataProperty =
            DependencyProperty.Register("AnimationData", typeof(Animation_CombinedData), typeof(AnimationUserControl), new PropertyMetadata(OnAnimationDataChangedCallBack));

        /// <summary>
        /// 設定動畫內容
        /// </summary>
        public Animation_CombinedData AnimationData
        {
            get { return (Animation_CombinedData)GetValue(AnimationDataProperty); }
            set { SetValue(AnimationDataProperty, value); }
        }

        private static void OnAnimationDataChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AnimationUserControl _AnimationUserControl = (AnimationUserControl)sender;
            if (_AnimationUserControl != null)
            {
                if(_AnimationUserControl.AnimationData != null)
                {
                    // 如果 : 自動更新Animation_CombinedData相關的AnimationTag
                    if(_AnimationUserControl.AnimationTag != 
                        _AnimationUserControl.AnimationData.Event_Parameter.AnimationGroupParameter.Character_Action)
                    {
                        // The comparison above keeps a repeat of the same action from firing the
                        // tag callback again; if the library returns data with another action, the
                        // tag callback fires once more and, in auto-start mode, requests that
                        // action.
                        _AnimationUserControl.AnimationTag =
                            _AnimationUserControl.AnimationData.Event_Parameter.AnimationGroupParameter.Character_Action;
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Holds a copy of one frame's items; replacing the whole collection raises
        /// SelectedAnimationFrame so bindings pick up the new frame.
        /// </summary>
        private ObservableCollection<AnimationFrame> _SelectedAnimationFrame;
        public ObservableCollection<AnimationFrame> SelectedAnimationFrame 
        {
            // Built lazily from the frame at SelectedIndex the first time it is read while data
            // with frames exists; otherwise it stays null.
            get 
            {
                if (this._SelectedAnimationFrame == null)
                {
                    if (this.AnimationData != null)
                    {
                        if (this.AnimationData.Frames.ToList().Count() > 0)
                        {
                            this._SelectedAnimationFrame = new ObservableCollection<AnimationFrame>(this.AnimationData.Frames[this.SelectedIndex]);
                        }
                    }
                }
                return _SelectedAnimationFrame;
            }
            set 
            {
                if(this._SelectedAnimationFrame != value)
                {
                    this._SelectedAnimationFrame = value;
                    this.NotifyPropertyChanged("SelectedAnimationFrame");
                }
                
            }
        }

        private int _SelectedIndex;
        /// <summary>
        /// Private, so only the tick handler and Restart move it, and the setter calls ChangeFrame
        /// only when the value actually changes.
        /// </summary>
        private int SelectedIndex
        {
            get
            {
                return this._SelectedIndex;
            }
            set
            {
                if(this._SelectedIndex != value)
                {
                    this._SelectedIndex = value;
                    this.NotifyPropertyChanged("SelectedIndex");

                    //切換內部 objects 內的相關順序
                    this.ChangeFrame(this._SelectedIndex);
                }
            }
        }

        #endregion

        #region Method

        // Method : UpdateAnimation()
        // 1.開啟timer
        // 2.通知其他相關的參數

        public void Start()
        {
            // Refuses to run without frames and logs which of the two conditions held; the timer
            // is left in whatever state it was.
            if(this.AnimationData == null||this.AnimationData.Frames.Count() == 0)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "AnimationData is null : {0}, or Frame count is 0 : {1}. Can not start.",
                    (this.AnimationData == null)?"True":"False",
                    (this.AnimationData != null && this.AnimationData.Frames.Count() == 0)?"True":"False");
                return;
            }
            PlayAnimationFrameTimer.Start();
        }

        public void Stop()
        {
            PlayAnimationFrameTimer.Stop();
        }

        /// <summary>
        /// Shows frame 0 with its interval and plays on. An index already at 0 raises no change,
        /// so frame 0 is shown directly then; UpdateAnimation may just have loaded a new animation.
        /// </summary>
        public void Restart()
        {
            // 重新整理
            if (this.SelectedIndex == 0)
                this.ChangeFrame(0);
            this.SelectedIndex = 0;
            this.Start();
        }

        /// <summary>
        /// Tick handler. With three frames the index goes 0, 1, 2; at 2 the test 3 &lt; 3 fails, so
        /// Loop sets it back to 0 and OneTime stops.
        /// </summary>
        private void UpdateAnimationFrame(object sender, EventArgs e)
        {
            // 假如動畫不存在，則停止Timer
            if(AnimationData.Frames.Count() == 0)
            {
                PlayAnimationFrameTimer.Stop();
            }
            // 假如當前動畫的Frame總數大於SelectIndex+1
            if(SelectedIndex + 1 < AnimationData.Frames.Count())
            {
                SelectedIndex++;
            }
            else
            {
                // 如果 : 是循環撥放的動畫
                if(this.PlayType == AnimationPlayType.Loop)
                {
                    SelectedIndex = 0;
                }
                else
                {
                    // 如果 : 是單次撥放的動畫
                    if (PlayAnimationFrameTimer.IsEnabled == true)
                    {
                        PlayAnimationFrameTimer.Stop();
                        AnimationEndEventHandler?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }


        /// <summary>
        /// The parameter shadows the SelectedIndex property. An index past the last frame leaves
        /// the shown frame unchanged but still resets the interval from it.
        /// </summary>
        private void ChangeFrame(int SelectedIndex)
        {
            try
            {
                // 切換Frame的圖片，目前先更新外層的ItemsControl即可

                // 更新顯示的Frame
                if (AnimationData.Frames.Count() > SelectedIndex)
                {
                    ObservableCollection<AnimationFrame> tmpObservableCollection_AnimationFrame = new ObservableCollection<AnimationFrame>(AnimationData.Frames[SelectedIndex]);
                    this.SelectedAnimationFrame = tmpObservableCollection_AnimationFrame;
                }

                // 1.5.0 顯示 Frame Delay 時間
                if (this.SelectedAnimationFrame != null)
                {
                    // With frameDelay 0 each frame sets its own wait, so a first item Delay of 100
                    // makes the next tick come 100 ms later; any other value gives every frame the
                    // same fixed wait. Only the first item of a frame supplies the delay.
                    if (this.frameDelay == 0)
                    {
                        this.PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(SelectedAnimationFrame[0].Delay);
                    }
                    else
                    {
                        this.PlayAnimationFrameTimer.Interval = TimeSpan.FromMilliseconds(this.frameDelay);
                    }
                }
            }
            catch (Exception ex)
            {
                // An empty frame or missing AnimationData ends up here; the error is logged and
                // the previous interval kept.
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            
        }

        /// <summary>
        /// Displays a still frame without touching SelectedIndex or the timer, so a running
        /// animation continues from its stored index on the next tick. With no image it shows frame
        /// 0 of the current data and takes that frame's interval; with an image it shows a one-item
        /// frame wrapping that image.
        /// </summary>
        public void ShowFirstFrame(BitmapImage bitmapImage = null)
        {
            if(bitmapImage == null)
            {
                // 使用原本圖片
                this.ChangeFrame(0);
            }
            else
            {
                // 使用參數圖片
                AnimationFrame tmpAnimationFrame = new AnimationFrame();
                tmpAnimationFrame.ImageSource = bitmapImage;

                // ObservableCollection
                ObservableCollection<AnimationFrame> tmpObservableCollection_AnimationFrame = new ObservableCollection<AnimationFrame>();
                tmpObservableCollection_AnimationFrame.Add(tmpAnimationFrame);
                this.SelectedAnimationFrame = tmpObservableCollection_AnimationFrame;
            }
        }
        #endregion
        #region Internal Method

        /// <summary>
        /// Stops play, asks the shared library for the combined data of the given action on the
        /// Character layer, stores it in AnimationData and restarts from frame 0. A failure before
        /// Restart is logged and leaves the timer stopped.
        /// </summary>
        private void UpdateAnimation(AnimationTag_Action animationTag_Action)
        {
            try
            {
                // 變更Animation
                Stop();
                // 請求新動畫
                EventParameter tmpEventParameter = new EventParameter();
                tmpEventParameter.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, animationTag_Action, 0);
                Animation_CombinedData tmpAnimation_Combined = new Animation_CombinedData(tmpEventParameter);
                // Setting AnimationData here runs its change callback before Restart.
                AnimationData = MainWindowViewModel.MainWindowViewModelHelper.AnimationLibraryHandler.GetAnimation_Combined(tmpAnimation_Combined);
                Restart();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #endregion

        #region UI event handler

        /// <summary>
        /// Runs the same auto-start load as the tag callback whenever the control is loaded, so a
        /// control that is loaded again restarts its animation from frame 0.
        /// </summary>
        private void Animation_UC_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.isAutoStart == true)
                {
                    if (this.AnimationTag != AnimationTag_Action.none)
                    {
                        // 如果 : 自動更新Animation_CombinedData相關的AnimationTag
                        this.UpdateAnimation(this.AnimationTag);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            
        }

        #endregion

        #region 實作 IDisposable

        #region IDisposable Support
        private bool disposedValue = false;
        /// <summary>
        /// disposedValue makes repeat calls do nothing. Only an explicit Dispose releases the timer
        /// and data; the finalizer path just marks the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.PlayAnimationFrameTimer.Stop();
                    this.PlayAnimationFrameTimer.Tick -= new EventHandler(UpdateAnimationFrame);
                    DeposeHelper.UnregisterEventHandler(ref this.AnimationEndEventHandler);
                    this.PlayAnimationFrameTimer = null;

                    // Clearing AnimationData runs its change callback, which does nothing for
                    // null.
                    this.AnimationData = null;
                    this._SelectedAnimationFrame = null;
                }

                disposedValue = true;
            }
        }

        ~AnimationUserControl()
        {
            // 請勿變更這個程式碼。請將清除程式碼放入上方的 Dispose(bool disposing) 中。
            Dispose(false);
        }

        // 加入這個程式碼的目的在正確實作可處置的模式。
        public void Dispose()
        {
            // 請勿變更這個程式碼。請將清除程式碼放入上方的 Dispose (bool disposing) 中。
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion


        #endregion
    }
}
