/*
 * Removes what the application leaves on disk: the files under its install folder, its ProgramData
 * and LocalAppData folders, and a shared DLL. Each method reads its paths from Parameters, checks
 * the target before deleting, and catches and logs its own exceptions. A failure in one method
 * does not stop the caller from running the next. SetupHelper calls ProgramFile during uninstall
 * and the other three during cleanup.
 */
using System;
using System.IO;
using System.Reflection;
using SetupLibrary;

namespace SetupHelper
{
    class Clean
    {
        internal static void ProgramFile()
        {
            try
            {
                bool success = true;
                // This comes from the registry value cached in Parameters, or else the default
                // install path. Either way it must end with a backslash, because the check below
                // needs the form ...\AppName\ before anything is deleted.
                string appProgramFileFullPath = Parameters.AppProgramFileDir;
                // Directory safety check
                if (appProgramFileFullPath.EndsWith($@"\{Parameters.AppName}\") && Directory.Exists(appProgramFileFullPath))
                {
                    // The file loop below skips the running assembly's own file. The comparison is
                    // ordinal and case-sensitive, so the path must match exactly.
                    string AssmblyPath = Assembly.GetExecutingAssembly().Location;

                    string[] allFolders = Directory.GetDirectories(appProgramFileFullPath);
                    // Files are listed recursively and deleted first, then each top-level
                    // subfolder is removed recursively; the install folder itself is kept.
                    string[] allFiles = Directory.GetFiles(appProgramFileFullPath, "*", SearchOption.AllDirectories);
                    foreach (string s in allFiles)
                    {
                        // A file that fails to delete is logged and the loop goes on. success can
                        // only be cleared, so the final INFO line appears only when every delete
                        // worked.
                        try
                        {
                            if (s.Equals(AssmblyPath))
                                continue;

                            File.Delete(s);
                        }
                        catch (Exception e)
                        {
                            success = false;
                            Logger.WriteLine(Logger.Loglevel.ERROR, "Clean File in ProgramFile Exception, File: {0}, Reason:\n{1}", s, e.ToString());
                        }
                    }

                    foreach (string s in allFolders)
                    {
                        try
                        {
                            Directory.Delete(s, true);
                        }
                        catch (Exception e)
                        {
                            success = false;
                            Logger.WriteLine(Logger.Loglevel.ERROR, "Clean Directory in ProgramFile Exception, Dir: {0}, Reason:\n{1}", s, e.ToString());
                        }
                    }

                    if (success)
                        Logger.WriteLine(Logger.Loglevel.INFO, "Clean ProgramFile Success");
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Clean ProgramFile Exception, Reason:\n{0}", e.ToString());
            }
        }

        internal static void ProgramData()
        {
            try
            {
                // Directory safety check
                if (Directory.Exists(Parameters.AppProgramDataDir))
                {
                    // Deletes the whole per-machine data folder recursively; any exception is
                    // caught and logged below and the Success line is skipped.
                    Directory.Delete(Parameters.AppProgramDataDir, true);
                    Logger.WriteLine(Logger.Loglevel.INFO, "Clean ProgramData Success");
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Clean ProgramData Exception, Reason:\n{0}", e.ToString());
            }
        }

        internal static void IntegrateDll()
        {
            try
            {
                // Remove shared GamingCenterLib dll if the application series is no longer installed
                if (!Registry.IsInstalled(new Guid(Parameters.SeriesPackageId)))
                {
                    // File.Delete does not throw when the file is already gone, so Success is
                    // logged then too. An empty SeriesPackageId makes new Guid throw, which the
                    // catch below logs.
                    File.Delete(Parameters.IntegrateDllPath);
                    Logger.WriteLine(Logger.Loglevel.INFO, "Clean IntegrateDll Success");
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Clean IntegrateDll Exception, Reason:\n{0}", e.ToString());
            }
        }

        internal static void LocalAppData()
        {
            try
            {
                // Directory safety check
                if (Directory.Exists(Parameters.AppLocalAppDataDir))
                {
                    // Removes the current user's data folder recursively, with the same handling
                    // as ProgramData.
                    Directory.Delete(Parameters.AppLocalAppDataDir, true);
                    Logger.WriteLine(Logger.Loglevel.INFO, "Clean LocalAppData Success");
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Clean LocalAppData Exception, Reason:\n{0}", e.ToString());
            }
        }
    }
}
