/*
 * Entry point of the setup helper: it opens the log, parses key=value arguments and runs the
 * single job named by the job argument. Each job is a thin call into Shortcut, Clean, Processes,
 * Registry or Update. Any exception a job lets through is logged instead of ending the process, so
 * the closing log line and Logger.Close still run.
 */
using System;
using SetupLibrary;

namespace SetupHelper
{
    class SetupHelper
    {
        static void Main(string[] args)
        {
            // Touching Parameters here runs its static initializers, which read the install folder
            // from the registry and cache it for every job.
            Registry.ProgramRegSubKey = Parameters.ProgramRegSubKey;

            Logger.Open(true, Parameters.AppName, "Setup");
            Logger.WriteLine(Logger.Loglevel.INFO, "----------------------------Setup Start: {0}----------------------------", Parameters.AppName);
            Logger.WriteLine(Logger.Loglevel.INFO, "Enable Debug Mode: {0}", Registry.DebugEnable);

            // A run with no arguments writes only the start and end lines.
            if (args.Length < 1)
            {
                Logger.WriteLine(Logger.Loglevel.INFO, "Not Enough Arguments");
            }
            else if (!Arguments.Parse(args))
            {
                Logger.WriteLine(Logger.Loglevel.INFO, "Parse Arguments Fail");
            }
            else
            {
                Logger.WriteLine(Logger.Loglevel.INFO, "Parsed Arguments: {0}", Arguments.Print());

                try
                {
                    string job = Arguments.Get("job");
                    // Arguments.Get returns null for a missing key. A missing job therefore
                    // reaches the default branch, and a missing shortcut reaches Shortcut as null,
                    // which it logs as an error.
                    switch (job)
                    {
                        case "install":
                            Install(Arguments.Get("shortcut"));
                            break;
                        case "msiupdate":
                            MsiUpdate();
                            break;
                        case "uninstall":
                            Uninstall(Arguments.Get("shortcut"));
                            break;
                        case "cleanup":
                            Cleanup();
                            break;
                        case "manualupdate":
                            ManualUpdate(Arguments.Get("packages"));
                            break;
                        default:
                            Logger.WriteLine(Logger.Loglevel.ERROR, "Not Support Job: {0}", job);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Invoke Job Exception, Reason:\n{0}", e.ToString());
                }
            }

            Logger.WriteLine(Logger.Loglevel.INFO, "----------------------------Setup End: {0}----------------------------", Parameters.AppName);
            // Close waits for the last background log write to release the semaphore, so the file
            // is complete before Main returns.
            Logger.Close();
        }

        static void Install(string scFileName)
        {
            Shortcut.Create(scFileName);
        }

        static void MsiUpdate()
        {
            Processes.Kill(Parameters.AppName, Registry.DebugEnable ? null : Parameters.ProcessPath, Parameters.timeOutExitProcess);
        }

        static void Uninstall(string scFileName)
        {
            // The application is stopped before its shortcut, registry keys and files are removed.
            // Clean.ProgramFile works from the install folder Parameters cached at startup, so
            // deleting the registry keys first does not change which folder it cleans.
            Processes.Kill(Parameters.AppName, Registry.DebugEnable ? null : Parameters.ProcessPath, Parameters.timeOutExitProcess);
            Shortcut.Remove(scFileName);
            Registry.DeleteAllUserRegistry(Parameters.ProgramRegSubKey, false, true);
            Registry.Delete(Parameters.RlsRegistrys, false, true);
            Registry.Delete(Parameters.RlsDbgRegistrys, false, true);
            Clean.ProgramFile();
        }

        static void Cleanup()
        {
            Clean.ProgramData();
            Clean.LocalAppData();
            Clean.IntegrateDll();
        }

        static void ManualUpdate(string sPackageList)
        {
            Update.ManualUpdate(sPackageList);
        }
    }
}
