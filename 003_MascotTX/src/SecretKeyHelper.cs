/*
 * Collects key names into a buffer and recognises fixed sequences, publishing a name through a
 * read-only string dependency property whose changes raise EventParameter_DllChanged. A one-shot
 * timer clears everything after DifficultyDelay milliseconds without input and publishes
 * "Timeout". After "UDUDUDUDUD", the helper stays in Count mode, where each further "UD" publishes
 * "Count" until that timeout returns it to None.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace Mascot_TX
{
    public class SecretKeyHelper : DependencyObject
    {
        enum SecretMode 
        { 
            None,
            Count,
        }

        /// <summary>
        /// The default is the empty string, and WPF raises the change callback only when the new
        /// string differs.
        /// </summary>
        private static readonly DependencyPropertyKey RunningOnEventParameter_DllPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "RunningEventParameter_Dll",
                typeof(string),
                typeof(SecretKeyHelper),
                new FrameworkPropertyMetadata("", OnEventParameter_DllChanged));

        public static readonly DependencyProperty RunningOnEventParameter_DllProperty =
            RunningOnEventParameter_DllPropertyKey.DependencyProperty;

        public DispatcherTimer mySecretTimer;

        /// <summary>
        /// Idle timeout in milliseconds. It is read in the constructor and again on each AddKey, so
        /// a new value applies from the next key onward.
        /// </summary>
        public int DifficultyDelay = 300;

        private SecretMode secretMode = SecretMode.None;

        private string SecretString = "";

        public SecretKeyHelper() 
        {
            mySecretTimer = new DispatcherTimer(DispatcherPriority.Background);
            mySecretTimer.Interval = new TimeSpan(0, 0, 0, 0, DifficultyDelay);
            mySecretTimer.Tick += mySecretTimer_Tick;
        }

        /// <summary>
        /// Returns true only for the two sequences marked to reset time; a Count match or no match
        /// returns false.
        /// </summary>
        public bool AddKey(string key)
        {
            bool result = false;
            bool isTimeReset = false;
            try
            {
                // 重新計時
                if (mySecretTimer.IsEnabled)
                {
                    // On an enabled DispatcherTimer, assigning Interval recomputes the due time
                    // from now, so each key press extends the idle window.
                    mySecretTimer.Interval = new TimeSpan(0, 0, 0, 0, DifficultyDelay);
                }
                else
                {
                    mySecretTimer.Start();
                }

                // Contains finds a sequence anywhere in the buffer, so stray keys typed before it
                // don't prevent a match.
                SecretString += key;                
                switch (secretMode)
                {
                    case SecretMode.None:
                        // Checked in order, so a buffer holding both "LDR" and another sequence
                        // publishes only "PlayWindow".
                        if (SecretString.Contains("LDR"))
                        {
                            RunningEventParameter_Dll = "PlayWindow";
                            result = true; // 經過條件判斷是否重設
                            isTimeReset = true; // 時間是否重設
                        }
                        else if (SecretString.Contains("UUDDLRLR"))
                        {
                            RunningEventParameter_Dll = "Big";
                            result = true; // 經過條件判斷是否重設
                            isTimeReset = true; // 時間是否重設
                        }
                        else if (SecretString.Contains("UDUDUDUDUD"))
                        {
                            RunningEventParameter_Dll = "Count";
                            // From here only "UD" is looked for, until the timer tick sets the
                            // mode back to None.
                            secretMode = SecretMode.Count;
                            result = true;
                        }
                        else if (SecretString.Contains("F1F1F1F1F1"))
                        {
                            RunningEventParameter_Dll = "TestWindow_Entrance";
                            result = true;
                        }
                        break;
                    case SecretMode.Count:
                        if (SecretString.Contains("UD"))
                        {
                            RunningEventParameter_Dll = "Count";
                            result = true;
                        }
                        break;
                }

                // The buffer is cleared only on a match. Setting the property back to "" right
                // after the name raises a second event, and it lets the same name raise again next
                // time.
                if (result)
                {
                    // clean
                    SecretString = "";
                    RunningEventParameter_Dll = "";
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), LogType.ERROR_LOG, MethodBase.GetCurrentMethod());
            }
            return isTimeReset;
        }

        private void mySecretTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopping makes the tick one-shot; the next AddKey starts the timer again.
                mySecretTimer.Stop();
                // clean all
                SecretString = "";
                secretMode = SecretMode.None;
                // Two timeouts with no match in between raise only one event, since the value is
                // already "Timeout".
                RunningEventParameter_Dll = "Timeout";
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), LogType.ERROR_LOG, MethodBase.GetCurrentMethod());
            }
        }

        private static void OnEventParameter_DllChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SecretKeyHelper helper = d as SecretKeyHelper;
            if (helper != null && helper.EventParameter_DllChanged != null)
            {
                helper.EventParameter_DllChanged(helper, e);
            }
        }

        public event DependencyPropertyChangedEventHandler EventParameter_DllChanged;

        public string RunningEventParameter_Dll
        {
            get { return (string)GetValue(RunningOnEventParameter_DllProperty); }
            private set
            {
                SetValue(RunningOnEventParameter_DllPropertyKey, value);
            }
        }
    }
}
