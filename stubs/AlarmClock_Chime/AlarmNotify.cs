// Stand-in for AlarmNotify of AlarmClock_Chime.dll, an outside library no package registry serves.
// A one-time alarm: AddAlarm arms the next occurrence of a time of day, a DispatcherTimer checks
// the clock every second while started, and AlarmTimeReached is raised once when the time comes.
using System;
using System.Windows.Threading;

namespace AlarmClock_Chime
{
    /// <summary>
    /// One-time alarm at a time of day.
    /// </summary>
    public class AlarmNotify
    {
        private DispatcherTimer Timer;
        private bool isArmed = false;

        /// <summary>
        /// When the armed alarm goes off; DateTime.MinValue until AddAlarm is called.
        /// </summary>
        public DateTime OneTimeAlarm { get; private set; } = DateTime.MinValue;

        /// <summary>
        /// Raised once when the armed time is reached, on the thread that called Start.
        /// </summary>
        public event EventHandler AlarmTimeReached;

        /// <summary>
        /// Arms the next occurrence of timeOfDay (its days part is ignored): today if it is still
        /// ahead, else tomorrow.
        /// </summary>
        public void AddAlarm(TimeSpan timeOfDay)
        {
            DateTime alarm = DateTime.Today.Add(new TimeSpan(timeOfDay.Hours, timeOfDay.Minutes, timeOfDay.Seconds));
            if (alarm <= DateTime.Now)
            {
                alarm = alarm.AddDays(1);
            }
            OneTimeAlarm = alarm;
            isArmed = true;
        }

        /// <summary>
        /// Starts watching the clock for the armed alarm.
        /// </summary>
        public void Start()
        {
            if (Timer == null)
            {
                Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                Timer.Tick += Timer_Tick;
            }
            Timer.Start();
        }

        /// <summary>
        /// Stops watching and disarms the alarm.
        /// </summary>
        public void Stop()
        {
            isArmed = false;
            if (Timer != null)
            {
                Timer.Stop();
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (isArmed && DateTime.Now >= OneTimeAlarm)
            {
                Stop();
                AlarmTimeReached?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
