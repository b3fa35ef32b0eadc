// Stand-in for PowerNotify of PowerNotifyLibrary.dll, an outside library no package registry
// serves. It polls the system power status (Windows Forms SystemInformation.PowerStatus) on a
// DispatcherTimer and reports battery percentage and battery/AC changes; no vendor code.
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using PowerLineStatus = System.Windows.Forms.PowerLineStatus;

namespace PowerNotifyLibrary
{
    /// <summary>
    /// Reports changes of the battery percentage and of running on battery.
    /// </summary>
    public class PowerNotify : DependencyObject
    {
        private DispatcherTimer Timer;

        // -1 = not read yet, so the first reading after init is reported as a change.
        private static readonly DependencyPropertyKey RemainingBatteryPropertyKey = DependencyProperty.RegisterReadOnly("RemainingBattery", typeof(int), typeof(PowerNotify), new FrameworkPropertyMetadata(-1, OnRemainingBatteryChanged));
        private static readonly DependencyPropertyKey RunningOnBatteryPropertyKey = DependencyProperty.RegisterReadOnly("RunningOnBattery", typeof(bool), typeof(PowerNotify), new FrameworkPropertyMetadata(false, OnRunningOnBatteryChanged));

        /// <summary>
        /// Raised when the battery percentage changes; e.NewValue is a boxed int 0..100.
        /// </summary>
        public event DependencyPropertyChangedEventHandler RemainingBatteryChanged;

        /// <summary>
        /// Raised when the power source changes; e.NewValue is a boxed bool, true = on battery.
        /// </summary>
        public event DependencyPropertyChangedEventHandler RunningOnBatteryChanged;

        /// <summary>
        /// Starts polling on the window's dispatcher. The first reading arrives with the first tick,
        /// after the caller has subscribed. Returns false when the system has no battery.
        /// </summary>
        public bool init(Window window)
        {
            try
            {
                if ((SystemInformation.PowerStatus.BatteryChargeStatus & BatteryChargeStatus.NoSystemBattery) != 0)
                {
                    return false;
                }
                Timer = new DispatcherTimer(DispatcherPriority.Background, window.Dispatcher)
                {
                    Interval = TimeSpan.FromSeconds(3)
                };
                Timer.Tick += UpdatePowerStatus;
                Timer.Start();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Stops polling.
        /// </summary>
        public void Uninitialize()
        {
            if (Timer != null)
            {
                Timer.Stop();
            }
        }

        private void UpdatePowerStatus(object sender, EventArgs e)
        {
            PowerStatus status = SystemInformation.PowerStatus;
            // A percentage above 100 % means "unknown" and is not reported.
            if (status.BatteryLifePercent <= 1f)
            {
                SetValue(RemainingBatteryPropertyKey, (int)Math.Round(status.BatteryLifePercent * 100f));
            }
            if (status.PowerLineStatus != PowerLineStatus.Unknown)
            {
                SetValue(RunningOnBatteryPropertyKey, status.PowerLineStatus == PowerLineStatus.Offline);
            }
        }

        private static void OnRemainingBatteryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PowerNotify)d).RemainingBatteryChanged?.Invoke(d, e);
        }

        private static void OnRunningOnBatteryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PowerNotify)d).RunningOnBatteryChanged?.Invoke(d, e);
        }
    }
}
