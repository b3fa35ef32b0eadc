/*
 * Polls the notebook CPU and GPU fan speeds through ATK.dll and publishes each reading as a
 * read-only WPF dependency property. Init opens the device and builds a 10-second DispatcherTimer,
 * but only when the device type is 2. Start then runs the timer, and each tick calls GetFanSpeed
 * and stores the result in RunningFanSpeed. Storing a value fires OnFanSpeedChanged, which passes
 * the change on to the FanSpeedChanged event. SupportedFan reads once to report which fans give a
 * valid value, and Dipose stops the timer and releases the device.
 */
using Mascot_TX;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

namespace FanSpeed
{
    /// <summary>
    /// A field left at -1 means no valid reading was decoded for that fan. This is the marker
    /// SupportedFan tests for.
    /// </summary>
    public class FanSpeed_NB
    {
        public int CPU = -1;
        public int GPU = -1;
    }

    public class FanSupport
    {
        public bool CPU = false;
        public bool GPU = false;
    }

    public class FanSpeedNotify: DependencyObject
    {
        /// <summary>
        /// Created only when Init succeeds, so it stays null if Init fails or is never called.
        /// </summary>
        private DispatcherTimer Timer;
        /// <summary>
        /// Holds the result of device initialization even when the device-type check then fails. In
        /// that case Init returns false while ticks would still read the fans.
        /// </summary>
        private bool isInit = false;

        /// <summary>
        /// The default value is a single shared FanSpeed_NB with both speeds at -1, so readers see
        /// "no reading" before the first tick.
        /// </summary>
        private static readonly DependencyPropertyKey RunningFanSpeedPropertyKey = DependencyProperty.RegisterReadOnly("RunningFanSpeed", typeof(FanSpeed_NB), typeof(FanSpeedNotify), new FrameworkPropertyMetadata(new FanSpeed_NB(), OnFanSpeedChanged));
        public static readonly DependencyProperty RunningFanSpeedProperty = RunningFanSpeedPropertyKey.DependencyProperty;

        public event DependencyPropertyChangedEventHandler FanSpeedChanged;

        /// <summary>
        /// The setter uses the private key, so only this class can change the value. Outside code
        /// can read it or listen for changes.
        /// </summary>
        public FanSpeed_NB RunningFanSpeed { get => (FanSpeed_NB)GetValue(RunningFanSpeedProperty); private set => SetValue(RunningFanSpeedPropertyKey, value); }
        public FanSpeedNotify()
        {
            // Passes the declaring type's name and "Plugin" to the logger, so this runs before any
            // instance method can log.
            Logger.PlugInLog_init(MethodBase.GetCurrentMethod().DeclaringType.Name, "Plugin");
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns>成功返回true, 失败返回false</returns>
        public bool Init()
        {
            try
            {
                isInit = InitializeATKACPIDevice_Dll();
                uint deviceType = GetATKACPIDeviceType_Dll();
                // Both conditions must hold. A device that initializes but reports any type other
                // than 2 gets no timer, and Init returns false.
                if (isInit && deviceType == 2)
                {
                    // The DispatcherTimer belongs to the calling thread's dispatcher, so ticks run
                    // on that thread. This matters because SetValue on a DependencyObject is only
                    // allowed from its owning thread.
                    Timer = new DispatcherTimer();
                    Timer.Interval = TimeSpan.FromMilliseconds(1000 * 10);
                    Timer.Tick += UpdateNBFanSpeed;
                    // Init only prepares the timer. Polling begins only when Start is called.
                    return true;
                }
                else
                {
                    Logger.log_trace($"isInit : {(isInit ? "true" : "false")}, GetATKACPIDeviceType_Dll : {deviceType}", MethodBase.GetCurrentMethod());
                    return false;
                }

            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                return false;
            }
        }

        public void Uninitialize()
        {
            try
            {
                // Closes the logger only when the shared global init flag is set. The ATK device
                // is released separately, by Dipose.
                if (GlobalVariable.gInit)
                {
                    Logger.close();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        public FanSupport SupportedFan()
        {
            FanSupport fanSupport = new FanSupport();
            try
            {
                // Makes a single device read. A fan counts as supported when its flag bit was set,
                // even if the speed decoded as 0.
                FanSpeed_NB fanSpeed_NB = GetFanSpeed();
                if(fanSpeed_NB.CPU != -1)
                {
                    fanSupport.CPU = true;
                }
                if(fanSpeed_NB.GPU != -1)
                {
                    fanSupport.GPU = true;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            return fanSupport;
        }

        public void Start()
        {
            try
            {
                // Requires a successful Init first. Otherwise Timer is null, so this call throws,
                // and the exception is only logged.
                Timer.Start();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        private void UpdateNBFanSpeed(object sender, EventArgs e)
        {
            try
            {
                if (isInit)
                {
                    // GetFanSpeed returns a new object each time, and FanSpeed_NB does not
                    // override Equals. Because of that, WPF treats every tick as a change and
                    // raises the callback even when the speeds are unchanged.
                    RunningFanSpeed = GetFanSpeed();
                }
                else
                {
                    Logger.log_error("Not init", 0, MethodBase.GetCurrentMethod());
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        public FanSpeed_NB GetFanSpeed()
        {
            FanSpeed_NB FanSpeed = new FanSpeed_NB();
            const uint NB_DeviceID = 0x53545344;
            const uint CPU_Fan_Speed_RPM = 0x00110013;
            const uint GPU_Fan_Speed_RPM = 0x00110014;
            uint ulReturnValue1 = 0, ulReturnValue2 = 0;

            try
            {
                // Each query writes its raw 32-bit result into the matching ref variable. The
                // boolean returned by the call is not used.
                One_Method_INT_Dll(NB_DeviceID, (int)CPU_Fan_Speed_RPM, ref ulReturnValue1);
                One_Method_INT_Dll(NB_DeviceID, (int)GPU_Fan_Speed_RPM, ref ulReturnValue2);
                // Bit 16 marks a valid reading, and the low 16 bits hold the speed in hundreds.
                // For example, 0x0001001E has the flag set and a low word of 30, which gives 3000.
                int fanFlag = 0x00010000;
                if ((ulReturnValue1 & fanFlag) != 0)
                {
                    FanSpeed.CPU = (((int)ulReturnValue1) & 0xFFFF) * 100;
                }
                else
                {
                    Logger.log_error("CPU value : " + ulReturnValue1, 0, MethodBase.GetCurrentMethod());
                }

                if ((ulReturnValue2 & fanFlag) != 0)
                {
                    FanSpeed.GPU = (((int)ulReturnValue2) & 0xFFFF) * 100;
                }
                else
                {
                    Logger.log_error("GPU value : " + ulReturnValue2, 0, MethodBase.GetCurrentMethod());
                }
                Logger.log_trace($"CPU speed : {FanSpeed.CPU}, CPU value : {ulReturnValue1}", MethodBase.GetCurrentMethod());
                Logger.log_trace($"GPU speed : {FanSpeed.GPU}, GPU value : {ulReturnValue2}", MethodBase.GetCurrentMethod());
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            // If a query throws or a flag is clear, the affected fields keep -1.
            return FanSpeed;
        }

        public void Dipose()
        {
            try
            {
                // The null-conditional operator lets this run safely after a failed Init, where
                // Timer was never created.
                Timer?.Stop();
                UninitializeATKACPIDevice_Dll();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// A static callback registered in the property metadata. It recovers the instance from d
        /// and raises that instance's event with the same change arguments.
        /// </summary>
        private static void OnFanSpeedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FanSpeedNotify FanSpeed = d as FanSpeedNotify;
            if (FanSpeed != null)
            {
                if (FanSpeed.FanSpeedChanged != null)
                {
                    FanSpeed.FanSpeedChanged(FanSpeed, e);
                }
            }

        }

        #region 匯入函式
        /// <summary>
        /// Every entry point uses the Cdecl convention. A bool return is marshalled by default as a
        /// 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("ATK.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint GetATKACPIDeviceType_Dll();

        [DllImport("ATK.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool InitializeATKACPIDevice_Dll();

        [DllImport("ATK.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool UninitializeATKACPIDevice_Dll();

        [DllImport("ATK.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool One_Method_INT_Dll(UInt32 szMethod, int iArg, ref UInt32 pulReturnValue);

        #endregion 匯入函式
    }
}
