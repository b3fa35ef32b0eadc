/*
 * Creates and removes the desktop shortcut to the installed executable. Create writes the .lnk
 * into the all-users desktop through a late-bound shell object. Remove deletes a shortcut of the
 * same name from both the all-users and the current user's desktop. Both methods log every
 * exception instead of passing it on.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using SetupLibrary;
using File = System.IO.File;

namespace SetupHelper
{
    class Shortcut
    {
        internal static void Create(string fileName)
        {
            try
            {
                // A null name, as when the shortcut argument is missing, is raised as an exception
                // so the catch below logs it.
                if (fileName == null)
                    throw new Exception("File name is null");

                string lnkPath = Path.Combine(Parameters.CommonDesktopDir, $"{fileName}.lnk");
                Type shellType;
                try { shellType = Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")); }
                catch (PlatformNotSupportedException) { shellType = typeof(IWshRuntimeLibrary.WshShell); } // No COM (Mono): WScript.Shell stand-in, stubs/IWshRuntimeLibrary
                // dynamic binds CreateShortcut, the properties and Save at run time, so either
                // type found above works without a shared interface.
                dynamic shell = Activator.CreateInstance(shellType);
                dynamic newShortcut = shell.CreateShortcut(lnkPath);
                newShortcut.TargetPath = Parameters.ProcessPath;
                // Path.Combine with one argument returns it unchanged, so the working directory is
                // the install folder itself.
                newShortcut.WorkingDirectory = Path.Combine(Parameters.AppProgramFileDir); // App installed dir
                newShortcut.Save();

                Logger.WriteLine(Logger.Loglevel.INFO, "Create Shortcut Success, Path: {0}, Target: {1}", lnkPath, (string)newShortcut.TargetPath);
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Create Shortcut Exception, Reason:\n{0}", e.ToString());
            }
        }

        internal static void Remove(string fileName)
        {
            try
            {
                if (fileName == null)
                    throw new Exception("File name is null");

                // Common desktop
                string lnkPath = Path.Combine(Parameters.CommonDesktopDir, $"{fileName}.lnk");
                // Both desktops share one try block, so an exception here skips the user desktop
                // check below.
                if (File.Exists(lnkPath))
                {
                    File.Delete(lnkPath);
                    Logger.WriteLine(Logger.Loglevel.INFO, "Remove Shortcut Success, Path: {0}", lnkPath);
                }

                // User desktop
                lnkPath = Path.Combine(Parameters.UserDesktopDir, $"{fileName}.lnk");
                if (File.Exists(lnkPath))
                {
                    File.Delete(lnkPath);
                    Logger.WriteLine(Logger.Loglevel.INFO, "Remove Shortcut Success, Path: {0}", lnkPath);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Remove Shortcut Exception, Reason:\n{0}", e.ToString());
            }
        }
    }
}
