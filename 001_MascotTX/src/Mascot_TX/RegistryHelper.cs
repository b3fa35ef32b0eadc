/*
 * Reads and writes Windows registry values in the 64-bit view and uses them to drive the program:
 * cached debug and diagnosis flags, a startup entry under the machine-wide Run key with a per-user
 * On/Off switch, and the logger's mask. Get and Set open the base key on each call, log any
 * exception and return null or false instead of throwing. Writes to the HKLM Run key go through an
 * elevated reg.exe process in Set_Admin. MonitorLogLevel starts a WMI watcher whose events re-run
 * SetLogLevel, and Dipose stops that watcher.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Management;
using System.Reflection;

namespace Mascot_TX
{
    class RegistryHelper
    {
        /// <summary>
        /// Assigned by MonitorLogLevel and stopped by Dipose; stays null until MonitorLogLevel gets
        /// past creating it.
        /// </summary>
        private static ManagementEventWatcher _logLevelWatcher;

        /// <summary>
        /// Tri-state cache: null means not read yet. After the first read of isDebugMode it holds
        /// true or false for the rest of the process, so later changes to the registry value are
        /// not seen here.
        /// </summary>
        private static bool? isDebugModeEnable = null;
        internal static bool isDebugMode
        {
            get
            {
                if (isDebugModeEnable == null)
                {
                    var value = RegistryHelper.Get(AppInfo.ProgramRegSubKey, RegistryHive.LocalMachine, "Debug");
                    if (value != null)
                    {
                        // Case-insensitive, so "on" or "ON" give true; any other string, such as
                        // "Off" or "1", gives false.
                        isDebugModeEnable = String.Compare((string)value, "On", true) == 0;
                    }
                    else
                    {
                        isDebugModeEnable = false;
                    }
                }
                // The branch above always assigns a value, so this returns the cached flag.
                return isDebugModeEnable.HasValue && isDebugModeEnable.Value;
            }
        }

        /// <summary>
        /// Same caching as the debug flag, but read from the diagnosis subkey. The value name is
        /// still "Debug".
        /// </summary>
        private static bool? isDiagnosisModeEnable = null;
        internal static bool isDiagnosisMode
        {
            get
            {
                if (isDiagnosisModeEnable == null)
                {
                    var value = RegistryHelper.Get(AppInfo.DiagnosisRegSubKey, RegistryHive.LocalMachine, "Debug");
                    if (value != null)
                    {
                        isDiagnosisModeEnable = String.Compare((string)value, "On", true) == 0;
                    }
                    else
                    {
                        isDiagnosisModeEnable = false;
                    }
                }
                return isDiagnosisModeEnable.HasValue && isDiagnosisModeEnable.Value;
            }
        }


        /// <summary>
        /// Only stops the watcher. It does nothing if MonitorLogLevel never created one, and errors
        /// from Stop are logged, not rethrown.
        /// </summary>
        public static void Dipose()
        {
            try
            {
                if (_logLevelWatcher != null)
                {
                    _logLevelWatcher.Stop();
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// get value (need admin permission to work)
        /// </summary>
        /// <param name="registryHive"> LocalMachine/ClassesRoot/CurrentUser/Users </param>
        public static object Get(string path, RegistryHive registryHive, string key)
        {
            try
            {
                // Registry64 selects the 64-bit view even from a 32-bit process. The subkey opens
                // read-only. A missing subkey gives null through ?., and a missing value gives
                // null from GetValue; callers cast the result to string.
                using (RegistryKey rk = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64))
                using (RegistryKey subKey = rk.OpenSubKey(path, false))
                    return subKey?.GetValue(key);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            return null;
        }

        /// <summary>
        /// set value (need admin permission to work)
        /// </summary>
        /// <param name="registryHive"> LocalMachine/ClassesRoot/CurrentUser/Users </param>
        public static bool Set(string path, RegistryHive registryHive, string name, string value)
        {
            try
            {
                // Opens the subkey writable. If it is missing, CreateSubKey builds the whole path.
                // Values are always stored as REG_SZ. Any exception, such as no write access to
                // HKLM, yields false.
                using (RegistryKey rk = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64))
                using (RegistryKey key = rk.OpenSubKey(path, true))
                {
                    if (key == null)
                    {
                        using (RegistryKey newKey = rk.CreateSubKey(path))
                            newKey.SetValue(name, value, RegistryValueKind.String);
                    }
                    else
                    {
                        key.SetValue(name, value, RegistryValueKind.String);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// gernerate process and execute as administrator
        /// </summary>
        public static bool Set_Admin(string arg)
        {
            // UseShellExecute with the "runas" verb makes Windows ask for elevation. If the user
            // declines, Start throws, so the method logs the error and returns false. Otherwise it
            // blocks until reg.exe exits and returns true whatever reg.exe's exit code was.
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = "reg.exe";
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.Verb = "runas";
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo.CreateNoWindow = false;
                    process.StartInfo.Arguments = arg;
                    process.Start();
                    process.WaitForExit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the HKLM Run value named after the assembly exactly equals the
        /// quoted exe path plus the startup command, and the per-user "startup" value is missing,
        /// blank or exactly "On". That last check is case-sensitive. Example: a matching Run entry
        /// with startup="Off" gives false.
        /// </summary>
        public static bool GetWindowsStartUp()
        {
            try
            {
                var registryValueName = Assembly.GetExecutingAssembly().GetName().Name;
                var programPath = Assembly.GetExecutingAssembly().Location;
                var registryValue = $"\"{programPath}\" {AppInfo.Command_startup}";
                var winLogonValue = (string)Get($"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", RegistryHive.LocalMachine, registryValueName);
                if (!string.IsNullOrWhiteSpace(winLogonValue) && winLogonValue.Equals(registryValue))
                {
                    var startup = (string)Get(AppInfo.ProgramRegSubKey, RegistryHive.CurrentUser, "startup");

                    if (string.IsNullOrWhiteSpace(startup) || startup.Equals("On"))
                        return true;
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }

            return false;
        }

        /// <summary>
        /// The Run entry is only ever added or rewritten, never removed. Turning startup off just
        /// writes "Off" to HKCU, which makes GetWindowsStartUp return false. Elevation is requested
        /// only when the entry is missing or differs.
        /// </summary>
        public static bool SetWindowsStartUp(bool isStartUp)
        {
            bool isSet = true;
            try
            {
                var registryValueName = Assembly.GetExecutingAssembly().GetName().Name;
                var programPath = Assembly.GetExecutingAssembly().Location;
                var registryValue = $"\"{programPath}\" {AppInfo.Command_startup}";
                var winLogonValue = (string)Get($"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", RegistryHive.LocalMachine, registryValueName);
                if (string.IsNullOrWhiteSpace(winLogonValue) || !winLogonValue.Equals(registryValue))
                {
                    // Quotes are backslash-escaped because the whole value sits inside the quoted
                    // /d argument on reg.exe's command line. reg.exe turns \" back into ", so the
                    // stored string equals registryValue above. /reg:64 matches the 64-bit view
                    // Get reads, and /f overwrites without prompting.
                    var registryValue_Admin = $"\\\"{programPath}\\\" {AppInfo.Command_startup}";
                    var registryPath_Admin = @"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
                    isSet = Set_Admin($"add \"{registryPath_Admin}\" /t REG_SZ /reg:64 /f /v \"{registryValueName}\" /d \"{registryValue_Admin}\"");
                }
                var startup = "startup";
                // &= makes the result false if either step failed. This Set still runs when
                // elevation failed.
                isSet &= Set(AppInfo.ProgramRegSubKey, RegistryHive.CurrentUser, startup, isStartUp ? "On" : "Off");
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
                return false;
            }
            return isSet;
        }

        public static void MonitorLogLevel()
        {
            try
            {
                // A WMI RegistryValueChangeEvent fires when the LogLevel value under this HKLM key
                // changes. The verbatim strings keep doubled backslashes, which WQL string
                // literals need. Each call creates a new watcher and overwrites the field.
                var query = @"SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE'" +
                            @"AND KeyPath = 'SOFTWARE\\BRIVERIA\\TX Mascot' " +
                            @"AND ValueName='LogLevel'";
                _logLevelWatcher = new ManagementEventWatcher(new WqlEventQuery(query));
                _logLevelWatcher.EventArrived += new EventArrivedEventHandler(HandleEvent_DebugMode);
                _logLevelWatcher.Start();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// ManagementEventWatcher raises events on a thread other than the one that called Start,
        /// so exceptions are caught and logged here.
        /// </summary>
        private static void HandleEvent_DebugMode(object sender, EventArrivedEventArgs e)
        {
            try
            {
                SetLogLevel();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// In debug mode this first enables LOG_KTD. Then the LogLevel value picks a mask, compared
        /// after ToLower: "Verbose" gives LOG_ALL, while a missing value or any unrecognised text
        /// gives LOG_ERROR. isDebugMode is cached, so changing the Debug value while running has no
        /// effect here.
        /// </summary>
        public static void SetLogLevel()
        {
            try
            {
                if (isDebugMode)
                {
                    Logger.enable(Logger.LogMask.LOG_KTD);
                }

                var logLevel = Get(AppInfo.ProgramRegSubKey, RegistryHive.LocalMachine, "LogLevel");
                if (logLevel != null)
                {
                    Logger.log_info($"Change the log level to {((string)logLevel).ToLower()}", MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name);
                    switch (((string)logLevel).ToLower())
                    {
                        case "verbose":
                            Logger.enable(Logger.LogMask.LOG_ALL);
                            break;
                        case "info":
                            Logger.enable(Logger.LogMask.LOG_INFO);
                            break;
                        case "debug":
                            Logger.enable(Logger.LogMask.LOG_DEBUG);
                            break;
                        default:
                            Logger.enable(Logger.LogMask.LOG_ERROR);
                            break;
                    }
                }
                else
                {
                    Logger.enable(Logger.LogMask.LOG_ERROR);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// If the subkey is missing, OpenSubKey returns null and GetSubKeyNames throws. That
        /// exception is caught and logged, so callers get null for a missing key or any error. An
        /// existing key with no children gives an empty array.
        /// </summary>
        public static string[] GetSubKeys(string path, RegistryHive registryHive)
        {
            try
            {
                RegistryKey rk = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
                return rk.OpenSubKey(path).GetSubKeyNames();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
            return null;
        }

        /// <summary>
        /// Installed only when RLS_RegPath exists in the 32-bit view and RLS_Info_RegPath exists in
        /// the 64-bit view. Any exception leaves the result false.
        /// </summary>
        public static bool GetInstallStatus_RLS()
        {
            bool isInstalled = false;
            try
            {
                RegistryKey rk_32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                RegistryKey rk_64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

                if ((rk_32.OpenSubKey(AppInfo.RLS_RegPath, false) != null) &&
                   (rk_64.OpenSubKey(AppInfo.RLS_Info_RegPath, false) != null))
                {
                    isInstalled = true;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
            return isInstalled;
        }


    }
}
