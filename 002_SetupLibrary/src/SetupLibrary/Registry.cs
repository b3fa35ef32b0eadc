/*
 * Reads, writes, tests and deletes registry keys under a chosen hive and view, with short
 * overloads fixed to HKEY_LOCAL_MACHINE in the 64-bit view. Every operation logs exceptions and
 * reports failure as null or false. Built on these are a cached debug flag read from the program's
 * key, an installed check against the Uninstall key, and a delete applied to every loaded user
 * hive.
 */
using Microsoft.Win32;
using System;

namespace SetupLibrary
{
    #pragma warning disable CA1416

    internal class Registry
    {
        public class Version
        {
            public Version(string name, string subKey)
            {
                Name = name;
                SubKey = subKey;
            }
            public string Name { get; }
            public string SubKey { get; }
        }

        /// <summary>
        /// Holds the Debug flag after its first read; later registry edits or a new
        /// ProgramRegSubKey are not picked up.
        /// </summary>
        private static bool? debug_enable = null;

        internal static string ProgramRegSubKey { get; set; }

        internal static bool DebugEnable
        {
            get
            {
                // While no program key is set, this answers false without caching, so the read
                // still happens once the key is set.
                if (ProgramRegSubKey == null)
                    return false;

                if (debug_enable == null)
                {
                    string debugEnable = Converter.ToString(Registry.Get(ProgramRegSubKey, "Debug"), "");
                    // Only "On", in any letter case, enables debug; any other text gives false.
                    debug_enable = String.Compare(debugEnable, "On", true) == 0;
                }
                return (bool)debug_enable;
            }
        }

        /// <summary>
        /// Opens the subkey read-only. A missing subkey, a missing value and an exception all
        /// return null, so callers cannot tell them apart.
        /// </summary>
        internal static object Get(RegistryHive registryHive, RegistryView registryView, string regSubKey, string key)
        {
            try
            {
                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(registryHive, registryView))
                using (RegistryKey subKey = registryKey.OpenSubKey(regSubKey))
                {
                    if (subKey != null)
                    {
                        return subKey.GetValue(key);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Get Registry Exception, Reason:\n{0}", ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Fixed to the 64-bit view, so a 32-bit process reads the 64-bit keys rather than their
        /// WOW6432Node copies.
        /// </summary>
        internal static object Get(string regSubKey, string key)
        {
            return Registry.Get(RegistryHive.LocalMachine, RegistryView.Registry64, regSubKey, key);
        }

        /// <summary>
        /// CreateSubKey opens the subkey writable, creating it and any missing parents, and the
        /// stored value kind follows the .NET type of value.
        /// </summary>
        internal static bool Set(RegistryHive registryHive, RegistryView registryView, string regSubKey, string key, object value)
        {
            try
            {
                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(registryHive, registryView))
                using (RegistryKey subKey = registryKey.CreateSubKey(regSubKey, true))
                {
                    if (subKey != null)
                    {
                        subKey.SetValue(key, value);
                        Logger.WriteLine(Logger.Loglevel.DEBUG, "Set Registry: {0}={1}", key, value);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Set Registry Exception, Reason:\n{0}", ex.ToString());
            }
            return false;
        }

        internal static bool Set(string regSubKey, string key, object value)
        {
            return Registry.Set(RegistryHive.LocalMachine, RegistryView.Registry64, regSubKey, key, value);
        }

        internal static bool Exist(RegistryHive registryHive, RegistryView registryView, string regSubKey)
        {
            try
            {
                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(registryHive, registryView))
                using (RegistryKey subKey = registryKey.OpenSubKey(regSubKey))
                {
                    return subKey != null;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Check Registry Exist Exception, Reason:\n{0}", ex.ToString());
            }

            return false;
        }

        internal static bool Exist(string regSubKey)
        {
            return Registry.Exist(RegistryHive.LocalMachine, RegistryView.Registry64, regSubKey);
        }

        /// <summary>
        /// A missing subkey returns defaultValue without any delete, which lets the caller decide
        /// whether absence counts as success. A non-recursive delete throws when the subkey has
        /// children, and that case returns false.
        /// </summary>
        internal static bool Delete(RegistryHive registryHive, RegistryView registryView, string regSubKey, bool defaultValue, bool recursive)
        {
            try
            {
                if (!Registry.Exist(registryHive, registryView, regSubKey))
                    return defaultValue;

                using (RegistryKey registryKey = RegistryKey.OpenBaseKey(registryHive, registryView))
                {
                    if (recursive)
                        registryKey.DeleteSubKeyTree(regSubKey);
                    else
                        registryKey.DeleteSubKey(regSubKey);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Delete Registry Exception, Reason:\n{0}", ex.ToString());
            }
            return false;
        }

        internal static bool Delete(string regSubKey, bool defaultValue, bool recursive)
        {
            return Registry.Delete(RegistryHive.LocalMachine, RegistryView.Registry64, regSubKey, defaultValue, recursive);
        }

        /// <summary>
        /// Format "B" gives the GUID in braces; the product counts as installed when its Uninstall
        /// entry has a DisplayVersion value.
        /// </summary>
        internal static Boolean IsInstalled(Guid PackageId)
        {
            return Registry.Get($@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{PackageId.ToString("B").ToUpper()}", "DisplayVersion") != null;
        }

        /// <summary>
        /// Tries the delete under every subkey of HKEY_USERS. Because &amp;= does not
        /// short-circuit, every hive is attempted and any failure makes the result false.
        /// </summary>
        internal static bool DeleteAllUserRegistry(string regSubKey, bool defaultValue, bool recursive)
        {
            bool result = true;
            // Enumerate all user key
            foreach (string sid in RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64).GetSubKeyNames())
            {
                result &= Registry.Delete(RegistryHive.Users, RegistryView.Registry64, $@"{sid}\{regSubKey}", defaultValue, recursive);
            }
            return result;
        }
    }
}
