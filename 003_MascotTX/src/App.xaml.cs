/*
 * Starts the application and decides whether this process keeps running. The constructor chooses a
 * log folder, trims old log files and opens the day's log. It then writes a per-user GPU
 * preference entry if none exists, handles the startup switch, and finally takes a named mutex so
 * that only one instance stays open. A second instance without the duplicate switch brings the
 * running one forward and shuts itself down. Each stage has its own try block, so a failure is
 * logged or traced and the later stages still run.
 */
namespace Mascot_TX
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using SetupLibrary;

    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Gets 建立應用程式的單一執行個體
        /// </summary>
        public const string MutexName = "TX Mascot";

        #region Variable Define

        /// <summary>
        /// Created by the constructor with initial ownership, and closed by CloseMutexHandler on
        /// Exit. It stays null if the Mutex constructor throws.
        /// </summary>
        private System.Threading.Mutex _mutex = null;

        #endregion

        /// <summary>
        /// 初始化 <see cref="App"/> class.
        /// </summary>
        public App()
        {
            // args[0] is the executable path, so any switch such as the startup or duplicate one
            // sits at args[1]; that is why every check requires at least two entries.
            string[] args = System.Environment.GetCommandLineArgs();
            try
            {
                string path = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"BRIVERIA\" + MutexName + @"\Log");
                string InstallDir = (string)RegistryHelper.Get(AppInfo.ProgramRegSubKey, Microsoft.Win32.RegistryHive.LocalMachine, "InstalledDir");
                // The match is a substring test on the running assembly's path, so a build outside
                // the registered install folder logs next to its own executable instead.
                if (!string.IsNullOrWhiteSpace(InstallDir) && System.Reflection.Assembly.GetExecutingAssembly().Location.Contains(InstallDir))
                {
                    path = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"BRIVERIA\" + MutexName + @"\Log");
                }
                else
                {
                    // The log folder is a Log subfolder beside the executable.
                    path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\Log";
                }
                // Runs before the logger opens its file, and deletes at most one old log per
                // start.
                LogFileCheck(path);
                // A nonzero result is treated as failure to open the daily file, so a second file
                // named with the date plus hour, minute and second is opened. Those hyphenated
                // names are what LogFileCheck counts when it raises its limit to 30.
                if (Logger.init("Mascot_" + DateTime.Now.ToString("yyyyMMdd"), path) != 0)
                {
                    Logger.init("Mascot_" + DateTime.Now.ToString("yyyyMMdd-HH-mm-ss"), path);
                    ////Log Level 1 = Show only error log, 2=>1~2, 3=>1~3, 4=>1~4, 8=>1~5
                    Logger.enable(4);
                    Logger.log_info("The log file been occupied => Create new", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
                ////Log Level 1 = Show only error log, 2=>1~2, 3=>1~3, 4=>1~4, 8=>1~5
                Logger.enable(4);
                Logger.log_info("----------------------------Log Start----------------------------", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name);
                Logger.log_info("Version : " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name);
                RegistryHelper.SetLogLevel();
                // The argument list is logged only when there is more than the executable path.
                if (args.Count() > 1)
                {
                    foreach (var item in args)
                    {
                        Logger.WriteLog(LogType.TRACE_LOG, "arg : {0}", item);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error : " + ex.ToString());
            }

            // Runs before the startup check, so the GPU entry is written even by a launch that
            // then shuts down.
            CheckGpuPreference();

            try
            {
                if (args.Count() >= 2 && args[1].ToString().Equals(AppInfo.Command_startup))
                {
                    Logger.log_info("Start by the system", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    // On a startup launch the process stays only while the registry startup flag
                    // reads true.
                    if (RegistryHelper.GetWindowsStartUp())
                    {
                        Logger.log_trace("The StartUp flag is On", System.Reflection.MethodBase.GetCurrentMethod());
                    }
                    else
                    {
                        //If StartUp flag is Off, Exit the App.
                        Logger.log_trace("The StartUp flag is Off", System.Reflection.MethodBase.GetCurrentMethod());
                        Logger.log_trace("Shutdown the app", System.Reflection.MethodBase.GetCurrentMethod());
                        // Shutdown does not leave the constructor, so the mutex block below still
                        // runs after this call.
                        App.Current.Shutdown();
                    }
                }
                else if (args.Count() >= 2 && args[1].ToString().Equals(AppInfo.Command_duplicate))
                {
                    Logger.log_info("Start by the duplicate arg", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }

            try
            {
                bool createdNew;
                // With initiallyOwned true, createdNew tells whether this process now owns the
                // mutex; only then is the Exit handler attached to close it.
                _mutex = new System.Threading.Mutex(true, MutexName, out createdNew);
                if (createdNew)
                {
                    Exit += CloseMutexHandler;
                }
                else if (args.Count() >= 2 && args[1].ToString().Equals(AppInfo.Command_duplicate))
                {
                    Logger.log_trace("Par duplicate.", System.Reflection.MethodBase.GetCurrentMethod());
                }
                else
                {
                    Logger.log_trace("The app is opened duplicate.", System.Reflection.MethodBase.GetCurrentMethod());
                    ////捕捉開啟中的Mascot，置頂在最前方
                    MutexHelper.FindMascot();
                    Logger.log_trace("Shutdown the app", System.Reflection.MethodBase.GetCurrentMethod());
                    App.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Called when [closemutex handler].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        protected virtual void CloseMutexHandler(object sender, EventArgs e)
        {
            // Guards the case where the mutex was never created because its constructor threw.
            if (_mutex != null)
            {
                _mutex.Close();
            }
        }

        #region Private 方法

        /// <summary>
        /// Logs the file check.
        /// </summary>
        /// <param name="targetPath">The target path.</param>
        private void LogFileCheck(string targetPath)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(targetPath);
                // Default limit of 10 log files in the folder.
                int MaxLogSave = 10;
                FileInfo[] tempFI = di.GetFiles("*.log");
                // 檢查是否有R6 rename，有的話Log 保存上限為30個
                if (tempFI.Any(x => x.Name.Contains("-")))
                {
                    MaxLogSave = 30;
                }
                // Exactly one file, the one with the earliest CreationTime, is deleted. For
                // example, with 12 files and a limit of 10, 11 remain after this start.
                if (tempFI.Count() >= MaxLogSave)
                {
                    FileInfo earilest = tempFI[0];
                    foreach (var item in tempFI)
                    {
                        if (item.CreationTime < earilest.CreationTime)
                        {
                            earilest = item;
                        }
                    }
                    earilest.Delete();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks the dll sign.
        /// </summary>
        private void CheckDllSign()
        {
            // The AutoMapper, CIPModule and XamlAnimatedGif libraries are checked against the
            // two-name list; Newtonsoft is checked against the single Json name.
            CertificatesHelper.IsSignLegal(AppInfo.DllName_AutoMapper, AppInfo.CN_BRIVERIA_List);
            CertificatesHelper.IsSignLegal(AppInfo.DllName_CIPModule, AppInfo.CN_BRIVERIA_List);
            CertificatesHelper.IsSignLegal(AppInfo.DllName_Newtonsoft, AppInfo.CN_Json);
            CertificatesHelper.IsSignLegal(AppInfo.DllName_XamlAnimatedGif, AppInfo.CN_BRIVERIA_List);
        }

        /// <summary>
        /// Handles the Deactivated event of the Application control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void Application_Deactivated(object sender, EventArgs e)
        {
            try
            {
                if (MainWindow.DataContext != null)
                {
                    // The cast requires the DataContext to be a MainWindowViewModel; any other
                    // type throws here and is logged by the catch below.
                    var viewModle = (MainWindowViewModel)MainWindow.DataContext;
                    viewModle.UpdateAppTopmost();
                    Logger.WriteLog(LogType.TRACE_LOG, "Update the state of the Topmost : {0}", viewModle.isTopmost);
                    // Sends a synthetic Left key-up through the WPF input pipeline, with Source
                    // set to "AppDeactivated" so that key handlers can tell it apart from real
                    // input.
                    InputManager.Current.ProcessInput(new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Left) { RoutedEvent = Keyboard.KeyUpEvent, Source = "AppDeactivated" });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Checks the GPU preference.
        /// </summary>
        private void CheckGpuPreference()
        {
            try
            {
                // The value name is the executable's full path under the DirectX per-user GPU
                // preferences key.
                var result = RegistryHelper.Get(AppInfo.UserGpuPreferencesRegSubKey, Microsoft.Win32.RegistryHive.CurrentUser, AppInfo.BaseExe);
                // The entry is written only when no value exists, so a preference already stored
                // for this executable is kept unchanged.
                if (result == null)
                {
                    Logger.WriteLog(LogType.INFO_LOG, "GpuPreference is not null. => Set GpuPreference to power saving mode.");

                    // Stores the GpuPreferencesMode string as the value for this executable's
                    // path.
                    RegistryHelper.Set(
                        AppInfo.UserGpuPreferencesRegSubKey,
                        Microsoft.Win32.RegistryHive.CurrentUser,
                        AppInfo.BaseExe,
                        AppInfo.GpuPreferencesMode);
                }
                else
                {
                    Logger.WriteLog(LogType.INFO_LOG, "GpuPreference is not null. (current : {0})", (string)result);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #endregion
    }
}
