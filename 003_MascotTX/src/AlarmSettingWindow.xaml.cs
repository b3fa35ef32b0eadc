/*
 * A WPF window for choosing a time of day for an alarm and switching that alarm on or off. The
 * window is its own DataContext, so the XAML binds to Window_Width, Window_Height, Scale,
 * AlarmTime and isSetAlarm, and each setter raises PropertyChanged. Hour and minute changes come
 * from button presses, a repeating long press driven by a DispatcherTimer, or the mouse wheel over
 * an image. Each of these asks GetDiffTime for a step and CalAlarmTime to wrap the result into one
 * day. The toggle switch passes the chosen time to the shared MainWindowViewModelHelper and saves
 * the config with JsonHelper.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;


namespace Mascot_TX
{
    /// <summary>
    /// AlarmSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AlarmSettingWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Size of the window at scale 1.0; the Scale setter multiplies both values.
        /// </summary>
        private static readonly double defaultWidth = 364.0;
        private static readonly double defaultHeight = 222.0;

        private double _Window_Width = defaultWidth;
        public double Window_Width
        {
            get { return _Window_Width; }
            set
            {
                // Raises the event only on a real change, so setting Scale to the same value
                // leaves bound width listeners quiet.
                if (_Window_Width != value)
                {
                    _Window_Width = value;
                    OnPropertyChanged("Window_Width");
                }
            }
        }

        private double _Window_Height = defaultHeight;
        public double Window_Height
        {
            get { return _Window_Height; }
            set
            {
                if (_Window_Height != value)
                {
                    _Window_Height = value;
                    OnPropertyChanged("Window_Height");
                }
            }
        }


        /// <summary>
        /// Repeats the last step while a button is held; the step travels in the timer's Tag.
        /// </summary>
        public DispatcherTimer LongPressTimer;
        /// <summary>
        /// The first repeat waits 500 ms, then LongPressEvent shortens the interval to 100 ms until
        /// mouse up restores it.
        /// </summary>
        private readonly TimeSpan LongPressDefaultDelay = TimeSpan.FromMilliseconds(500);
        private readonly TimeSpan LongPressProcessDelay = TimeSpan.FromMilliseconds(100);

        private double _Scale = 1.0;
        public double Scale
        {
            get { return _Scale; }
            set
            {
                // No equality check here, so every assignment raises change events; for example a
                // scale of 1.5 gives a 546 by 333 window.
                _Scale = value;
                this.Window_Width = defaultWidth * _Scale;
                this.Window_Height = defaultHeight * _Scale;
                OnPropertyChanged("Scale");
            }
        }

        /// <summary>
        /// A time of day, kept between 00:00 and 23:59 by CalAlarmTime; seconds are always zero.
        /// </summary>
        private TimeSpan _AlarmTime = new TimeSpan(12, 0, 0);
        public TimeSpan AlarmTime
        {
            get { return _AlarmTime; }
            set
            {
                if (_AlarmTime != value)
                {
                    _AlarmTime = value;
                    OnPropertyChanged("AlarmTime");
                }
            }
        }

        private bool _isSetAlarm = false;
        public bool isSetAlarm
        {
            get { return _isSetAlarm; }
            set
            {
                if (_isSetAlarm != value)
                {
                    _isSetAlarm = value;
                    // Mirrors the state into the shared helper so code outside this window sees
                    // it.
                    MainWindowViewModel.MainWindowViewModelHelper.isSetAlarm = value;
                    OnPropertyChanged("isSetAlarm");
                }
            }
        }



        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AlarmSettingWindow(double scale = default, TimeSpan? alarmTime = default)
        {
            // Set before InitializeComponent so bindings built while the XAML loads already find
            // this object.
            this.DataContext = this;
            InitializeComponent();

            // A scale of 0, the default, keeps 1.0; a null alarmTime keeps 12:00.
            if(scale != default)
            {
                this.Scale = scale;
            }
            if(alarmTime != default)
            {
                this.AlarmTime = (TimeSpan)alarmTime;
            }

            // Built after the properties are set; its Tick handler is LongPressEvent.
            this.LongPressTimer = new DispatcherTimer(DispatcherPriority.Normal);
            this.LongPressTimer.Interval = LongPressDefaultDelay;
            this.LongPressTimer.Tick += LongPressEvent;
        }

        /// <summary>
        /// 閉じるボタンクリック時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hides instead of closing, so the same instance can be shown again and
                // Window_IsVisibleChanged runs on reshow.
                this.Hide();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());

                return;
            }
        }


        /// <summary>
        /// ボタンダウン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // CommandParameter holds a key such as "M1U"; trailing U or D letters are trimmed
                // to find the digit.
                string key = ((Button)sender).CommandParameter.ToString() ;
                // A key containing "U" makes the step negative, so "M1U" gives minus 10 minutes
                // and "H1D" gives plus 1 hour.
                TimeSpan diffTime = GetDiffTime(key.TrimEnd(new char[] { 'U', 'D' }), key.Contains("U"));
                // One step is applied at once, so a short click changes the time exactly once.
                AlarmTime = CalAlarmTime(AlarmTime, diffTime);
                // Stores the step so each timer tick repeats the same change.
                LongPressTimer.Tag = diffTime;
                LongPressTimer.Start();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                return;
            }

        }

        /// <summary>
        /// ボタンアップ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LongPressTimer.Stop();
                // Resets the interval so the next press again waits 500 ms before repeating.
                LongPressTimer.Interval = LongPressDefaultDelay;

            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                return;
            }
        }

        /// <summary>
        /// ロングプレス処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void LongPressEvent(object sender, EventArgs e)
        {
            try
            {
                // After the first tick the remaining ticks come every 100 ms.
                LongPressTimer.Interval = LongPressProcessDelay;
                TimeSpan diffTime = (TimeSpan)LongPressTimer.Tag;
                AlarmTime = CalAlarmTime(AlarmTime, diffTime);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                return;
            }
        }


        /// <summary>
        /// Imageマウスホイール時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // Wheel changes are ignored while the alarm is set; the buttons have no such check
                // in this handler.
                if (!isSetAlarm)
                {
                    Image obj = (Image)sender;
                    // The image name minus "_Image" gives the key, for example "H2_Image" gives
                    // "H2"; a positive Delta makes the step negative.
                    TimeSpan diffTime = GetDiffTime(obj.Name.Replace("_Image", ""), e.Delta > 0);
                    AlarmTime = CalAlarmTime(AlarmTime, diffTime);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                return;
            }
        }

        /// <summary>
        /// トグルスイッチチェック処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleButton_Check(object sender, RoutedEventArgs e)
        {
            try
            {
                // One handler serves both routed events; the event name decides which branch runs.
                if (e.RoutedEvent.Name == "Checked")
                {
                    // Registers the time, starts the notifier, then stores the time on the helper.
                    MainWindowViewModel.MainWindowViewModelHelper.alarmNotify.AddAlarm(AlarmTime);
                    MainWindowViewModel.MainWindowViewModelHelper.alarmNotify.Start();
                    MainWindowViewModel.MainWindowViewModelHelper.AlarmTime = AlarmTime;
                    // Read after AddAlarm and Start, so the saved config holds whatever value
                    // those calls leave in OneTimeAlarm.
                    MainWindowViewModel.MainWindowViewModelHelper.appConfig.OneTimeAlarm = MainWindowViewModel.MainWindowViewModelHelper.alarmNotify.OneTimeAlarm;
                    JsonHelper.SaveAppConfig(false);
                }
                else if (e.RoutedEvent.Name == "Unchecked")
                {
                    MainWindowViewModel.MainWindowViewModelHelper.alarmNotify.Stop();
                    // DateTime.MinValue is written as the value for no pending one-time alarm
                    // before saving.
                    MainWindowViewModel.MainWindowViewModelHelper.appConfig.OneTimeAlarm = DateTime.MinValue;
                    JsonHelper.SaveAppConfig(false);
                }
                else
                {
                    Logger.log_error("Unknown RoutedEvent : "+ e.RoutedEvent.Name, 0, MethodBase.GetCurrentMethod());
                }

            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                return;
            }
        }

        /// <summary>
        /// 表示・非表示切り替え処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if ((bool)e.NewValue)
                {
                    // Only an unchecked toggle resets the time; a null IsChecked also keeps the
                    // current time.
                    if (AlarmSet_ToggleButton.IsChecked == false)
                    {
                        // Takes the current hour and minute and drops the seconds, so an unset
                        // alarm opens at now.
                        AlarmTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                return;
            }
        }



        /// <summary>
        /// 差分時間を取得する
        /// </summary>
        /// <param name="key"></param>
        /// <param name="isNegative"></param>
        /// <returns></returns>
        private TimeSpan GetDiffTime(string key, bool isNegative)
        {
            // Keys other than H1, H2, M1 and M2 leave this at zero, so the caller's time stays
            // unchanged.
            TimeSpan diffTime = new TimeSpan();

            try
            {
                switch (key)
                {
                    case "H1":
                    case "H2":
                        // Both hour digits step by one hour; M1 steps by 10 minutes and M2 by one
                        // minute.
                        diffTime = new TimeSpan(1, 0, 0);
                        break;
                    case "M1":
                        diffTime = new TimeSpan(0, 10, 0);
                        break;
                    case "M2":
                        diffTime = new TimeSpan(0, 1, 0);
                        break;
                }

                if (isNegative)
                {
                    diffTime = diffTime.Negate();
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                return diffTime;
            }
            return diffTime;

        }

        private TimeSpan CalAlarmTime(TimeSpan timeBase, TimeSpan timeDiff)
        {
            TimeSpan time = timeBase;
            try
            {
                // The raw sum can leave the 0 to 24 hour range in either direction by at most one
                // hour.
                TimeSpan alarmTime = timeBase.Add(timeDiff);

                // An underflow wraps forward one day; for example 00:30 minus 1 hour gives -00:30,
                // whose Minutes is -30, and adding a day gives 23:30.
                if (alarmTime.Hours < 0 || alarmTime.Minutes < 0)
                {
                    alarmTime = new TimeSpan(1, 0, 0, 0).Add(alarmTime);
                }

                // An overflow drops the whole days; for example 23:30 plus 1 hour gives 1.00:30
                // and becomes 00:30.
                if (alarmTime.Days > 0)
                {
                    alarmTime = alarmTime.Subtract(new TimeSpan(alarmTime.Days, 0, 0, 0));
                }

                time = alarmTime;
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                // On an exception the unchanged base time is returned, so the alarm time keeps its
                // old value.
                return time;
            }
            return time;
        }

        /// <summary>
        /// アラーム状態
        /// </summary>
        /// <param name="isSet"></param>
        public void ChangeAlarmStatus(bool isSet)
        {
            try
            {
                // Setting IsChecked to a new value raises the toggle's Checked or Unchecked event;
                // setting the value it already has raises neither.
                if (isSet)
                {
                    AlarmSet_ToggleButton.IsChecked = true;
                }
                else
                {
                    AlarmSet_ToggleButton.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                return;
            }

        }


        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName = "")
        {
            // No handler is attached until a binding subscribes, so the event may be null.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
