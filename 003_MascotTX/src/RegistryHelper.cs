/*
 * Wraps registry access in the 64-bit view for reading and writing string values, and caches a
 * Debug flag from the machine hive for the rest of the process. The Windows startup state lives in
 * two places: the machine-wide Run entry, written through an elevated reg.exe, and a per-user
 * "startup" value set to On or Off. A WMI watcher reruns SetLogLevel whenever the LogLevel value
 * changes, and SetLogLevel maps that value onto the logger. It also reports whether two RLS
 * registry keys are both present.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.Reflection;
using System.Windows.Ink;
using System.Net.Configuration;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;
using Microsoft.Win32;

namespace Mascot_TX
{
    class RegistryHelper
    {
        private static ManagementEventWatcher _logLevelWatcher;
        /// <summary>
        /// Tri-state cache: null until first read, then fixed for the process.
        /// </summary>
        private static bool? isDebugModeEnable = null;
        internal static bool isDebugMode
        {
            get
            {
                // The Debug value is read once, so later edits take effect only after a restart.
                // "On" in any letter case enables it, and a missing value means off.
                if (!isDebugModeEnable.HasValue)
                {
                    object value = Get(AppInfo.ProgramRegSubKey, RegistryHive.LocalMachine, "Debug");
                    if (value != null)
                    {
                        isDebugModeEnable = string.Compare((string)value, "On", true) == 0;
                    }
                    else
                    {
                        isDebugModeEnable = false;
                    }
                }
                return isDebugModeEnable.HasValue && isDebugModeEnable.Value;
            }
        }

        /// <summary>
        /// Stops the watcher created by MonitorLogLevel; nothing happens if that method was never
        /// called.
        /// </summary>
        public static void Dipose()
        {
            try
            {
                if( _logLevelWatcher != null )
                {
                    _logLevelWatcher.Stop();
                }
            }
            catch(Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), LogType.ERROR_LOG, MethodBase.GetCurrentMethod());
            }
        }

        public static object Get(string path, RegistryHive registryHive, string key)
        {
            try
            {
                // The 64-bit view keeps reads on the same keys that /reg:64 writes in
                // SetWindowsStartUp, whatever the process bitness.
                using (RegistryKey reg_base = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64))
                {
                    // If the subkey is missing, OpenSubKey returns null and GetValue throws; that
                    // is logged and null is returned. A missing value under an existing key
                    // returns null without a log entry.
                    using (RegistryKey reg_Get = reg_base.OpenSubKey(path, false))
                        return reg_Get.GetValue(key);
                }
            }
            catch(Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), LogType.ERROR_LOG, MethodBase.GetCurrentMethod());
            }

            return null;
        }
        /// <summary>
        /// Writes a REG_SZ value, creating the subkey when it is absent. Writing to the machine
        /// hive without rights throws, which is logged and returns false.
        /// </summary>
        public static bool Set(string path, RegistryHive registryHive, string name, string value)
        {
            try
            {
                using (RegistryKey reg_base = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64))
                {
                    using (RegistryKey reg_subKey = reg_base.OpenSubKey(path, true))
                    {
                        if (reg_subKey == null)
                        {
                            using (RegistryKey reg_newSubKey = reg_base.CreateSubKey(path))
                            {
                                reg_newSubKey.SetValue(name, value, RegistryValueKind.String);
                            }
                        }
                        else
                        {
                            reg_subKey.SetValue(name, value, RegistryValueKind.String);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs reg.exe with the given arguments elevated; the runas verb requires UseShellExecute.
        /// If the elevation prompt is declined, Start throws, which is logged and returns false.
        /// </summary>
        public static bool Set_Admin(string arg)
        {
            try
            {
                using (Process cmd_Process = new Process())
                {
                    cmd_Process.StartInfo.FileName = "reg.exe";
                    cmd_Process.StartInfo.UseShellExecute = true;
                    cmd_Process.StartInfo.Verb = "runas"; //管理者執行
                    cmd_Process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    cmd_Process.StartInfo.CreateNoWindow = false;
                    cmd_Process.StartInfo.Arguments = arg;
                    cmd_Process.Start();
                    cmd_Process.WaitForExit();
                    // True once reg.exe exits, whatever its exit code.
                    return true;
                }
            }
            catch(Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), LogType.ERROR_LOG, MethodBase.GetCurrentMethod());
            }
            return false;
        }

        /// <summary>
        /// True only when the machine Run entry exactly matches the quoted executable path followed
        /// by AppInfo.Command_startup, and the per-user switch allows it.
        /// </summary>
        public static bool GetWindowsStartUp()
        {
            try
            {
                string registryValueName = Assembly.GetExecutingAssembly().GetName().Name;
                string programPath = Assembly.GetExecutingAssembly().Location;
                string registryValue = string.Format("\"{0}\" {1}", programPath, AppInfo.Command_startup);
                string path_Current = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
                string winLogonValue = (string)Get(path_Current, RegistryHive.LocalMachine, registryValueName);
                // Any difference in path, quoting or command, such as after the executable moves,
                // reads as not registered.
                if (string.IsNullOrWhiteSpace(winLogonValue) || !winLogonValue.Equals(registryValue))
                {
                    return false;
                }

                // check startup mode
                string startup = (string)Get(AppInfo.ProgramRegSubKey, RegistryHive.CurrentUser, "startup");
                // An absent or blank per-user value counts as On. This comparison is
                // case-sensitive, unlike the Debug check.
                if (string.IsNullOrWhiteSpace(startup) || startup.Equals("On"))
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), LogType.ERROR_LOG, MethodBase.GetCurrentMethod());
                return false;
            }
        }
        /// <summary>
        /// Registers the Run entry if needed, then records the per-user On or Off switch.
        /// </summary>
        public static bool SetWindowsStartUp(bool isStartUp)
        {
            bool isSet = true;
            try
            {
                string registryValueName = Assembly.GetExecutingAssembly().GetName().Name;
                string programPath = Assembly.GetExecutingAssembly().Location;
                string registryValue = string.Format("\"{0}\" {1}", programPath, AppInfo.Command_startup);
                string path_Current = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
                string winLogonValue = (string)Get(path_Current, RegistryHive.LocalMachine, registryValueName);
                // The elevated write happens only when the Run entry is missing or differs.
                // Turning startup off never removes it, so Off is recorded only by the per-user
                // value that GetWindowsStartUp also reads.
                if (string.IsNullOrWhiteSpace(winLogonValue) || !winLogonValue.Equals(registryValue))
                {
                    // add autostart
                    string registryValue_Admin = string.Format("\\\"{0}\\\" {1}", programPath, AppInfo.Command_startup);
                    string registryPath_Admin = "HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
                    isSet = Set_Admin(string.Format("add \"{0}\" /t REG_SZ /reg:64 /f /v \"{1}\" /d \"{2}\"",
                        registryPath_Admin, registryValueName, registryValue_Admin));
                }

                // startup => On or Off
                string startup = "startup";
                // With &=, the result is true only if both the Run entry step and the per-user
                // write succeed.
                isSet &= Set(AppInfo.ProgramRegSubKey, RegistryHive.CurrentUser, startup, isStartUp ? "On" : "Off");
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), LogType.ERROR_LOG, MethodBase.GetCurrentMethod());
                return false;
            }
            return isSet;
        }

        /// <summary>
        /// Subscribes to WMI registry change events for the LogLevel value and applies each change
        /// through SetLogLevel. The watcher is kept in a static field so Dipose can stop it.
        /// </summary>
        public static void MonitorLogLevel()
        {
            try
            {
                _logLevelWatcher = new ManagementEventWatcher(
                   new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent " +
                                      "WHERE Hive = 'HKEY_LOCAL_MACHINE'" +
                                      @"AND KeyPath = 'SOFTWARE\\BRIVERIA\\TX Mascot' " +
                                      "AND ValueName='LogLevel'"));

                _logLevelWatcher.EventArrived += new EventArrivedEventHandler(HandleEvent_DebugMode);

                _logLevelWatcher.Start();
            }
            catch(Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), LogType.ERROR_LOG, MethodBase.GetCurrentMethod());
            }
        }

        static void HandleEvent_DebugMode(object sender, EventArrivedEventArgs e)
        {
            try
            {
                SetLogLevel();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), LogType.ERROR_LOG, MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// Applies the cached Debug flag first, then the LogLevel value from the machine hive.
        /// </summary>
        public static void SetLogLevel()
        {
            try
            {
                if (isDebugMode)
                {
                    Logger.enable(LogType.DEBUG_LOG);
                }

                string logLevel = (string)Get(AppInfo.ProgramRegSubKey, RegistryHive.LocalMachine, "LogLevel");
                if (logLevel != null)
                {
                    Logger.log_info(String.Format("Change the log level to {0}", logLevel.ToLower()),
                        MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name);
                    // Matching ignores case: "Verbose" maps to ALL_LOG, while any unknown text
                    // such as "error" falls to WARNING_LOG.
                    switch (logLevel.ToLower())
                    {
                        case "verbose":
                            Logger.enable(LogType.ALL_LOG);
                            break;
                        case "info":
                            Logger.enable(LogType.INFO_LOG);
                            break;
                        case "debug":
                            Logger.enable(LogType.DEBUG_LOG);
                            break;
                        default:
                            Logger.enable(LogType.WARNING_LOG);
                            break;
                    }
                }
                else
                {
                    // With no LogLevel value, WARNING_LOG is enabled.
                    Logger.enable(LogType.WARNING_LOG);
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), LogType.ERROR_LOG, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Returns null when the key is missing, which makes GetSubKeyNames throw on null, or on
        /// any other failure.
        /// </summary>
        public static string[] GetSubKeys(string path, RegistryHive registryHive)
        {
            try
            {
                using (RegistryKey reg_base = RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64))
                {
                    using (RegistryKey reg_Names = reg_base.OpenSubKey(path))
                        return reg_Names.GetSubKeyNames();
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), LogType.ERROR_LOG, MethodBase.GetCurrentMethod());
            }
            return null;
        }

        /// <summary>
        /// Both keys must exist, one looked up in the 32-bit view and the other in the 64-bit view.
        /// A using block over a null key is allowed, so a missing key simply yields false.
        /// </summary>
        public static bool GetInstallStatus_RLS()
        {
            bool result = false;
            try
            {
                using (RegistryKey reg_base32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey reg_base64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey reg_RLS = reg_base32.OpenSubKey(AppInfo.RLS_RegPath, false))
                using (RegistryKey reg_RLS_Info = reg_base64.OpenSubKey(AppInfo.RLS_Info_RegPath, false))
                {
                    if (reg_RLS != null && reg_RLS_Info != null)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return result;
        }
    }
}
