/*
 * Finds, starts and stops processes for the setup code. Lookups scan every running process,
 * matching either by id or by process name and main-module path. Stop, Kill and WaitForStart build
 * on these lookups and on WindowHelper's search for windows with a given title. Stopping tries
 * close requests to matching windows first, then a timed wait, then a kill, and counts each
 * outcome in a StopResult. The Run methods can require CertificatesHelper.IsSignLegal to pass,
 * start the file directly or through explorer.exe, and optionally poll for an expected window;
 * failures are logged and returned as false, null, empty or zero.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#pragma warning disable CA1416

namespace SetupLibrary
{
    internal class Processes
    {
        /// <summary>
        /// Returns the first running process whose Id equals processID, or null when none does; a
        /// process that throws while being read is logged and skipped.
        /// </summary>
        internal static Process Find(int processID)
        {
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (process != null && process.Id == processID)
                        return process;
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Find Process By Id Exception, Reason:\n{0}", ex.ToString());
                }
            }
            return null;
        }

        /// <summary>
        /// When both filters are null, this returns an empty array, not every process. A single
        /// null filter is ignored, so the other filter alone selects. Names compare exactly and
        /// case-sensitively, so "setup" does not match "Setup", while paths are compared to
        /// MainModule.FileName ignoring case. Reading MainModule can throw for processes of another
        /// bitness or higher privilege; such processes are logged and left out.
        /// </summary>
        internal static Process[] Find(string processName, string processPath)
        {
            if (processName == null && processPath == null)
                return new Process[0];

            List<Process> processes = new List<Process>();
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (process != null)
                    {
                        if (processName == null || (process.ProcessName != null && process.ProcessName == processName))
                        {
                            if (processPath == null || (process.MainModule != null && process.MainModule.FileName != null && string.Compare(process.MainModule.FileName, processPath, StringComparison.InvariantCultureIgnoreCase) == 0))
                            {
                                processes.Add(process);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Find Process By Path Exception, Reason:\n{0}", ex.ToString());
                }
            }
            return processes.ToArray();
        }

        internal static bool Exist(string processName, string processPath)
        {
            return Find(processName, processPath).Length != 0;
        }

        /// <summary>
        /// For each process, closes every window titled windowName, then waits up to
        /// timeoutExitProcess ms for it to exit, counting a clean exit as Close. A timeout or any
        /// exception falls through to Kill on that one process, which counts as Kill if the process
        /// then exits within the same timeout and as Fail otherwise.
        /// </summary>
        internal static StopResult Stop(Process[] processes, int timeoutCloseWindow, int timeoutExitProcess, string windowName, int windowNameCount, int findInterval, int findRetry)
        {
            StopResult stopResult = new StopResult();
            foreach (Process process in processes)
            {
                try
                {
                    Logger.WriteLine(Logger.Loglevel.DEBUG, "Try To Close Process: {0}.", process.Id);
                    // A null windowName or a findRetry of 0 finds no window, so the process is
                    // only waited on and, if it is still running, killed.
                    foreach (IntPtr hwnd in WindowHelper.FindWindowRetry(process, windowName, windowNameCount, findInterval, findRetry))
                    {
                        try
                        {
                            WindowHelper.CloseWindow(hwnd, timeoutCloseWindow);
                            Logger.WriteLine(Logger.Loglevel.INFO, "Close Window, Process: {0}, Window: {1}.", process.Id, hwnd.ToInt64());
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLine(Logger.Loglevel.ERROR, "Close Window Exception, Process: {0}, Window: {1}, Reason:\n{2}", process.Id, hwnd.ToInt64(), ex.ToString());
                        }
                    }
                    // A timeout of -1 waits without limit; 0 checks once without waiting.
                    if (process.WaitForExit(timeoutExitProcess))
                    {
                        Logger.WriteLine(Logger.Loglevel.INFO, "Close Process: {0}", process.Id);
                        stopResult.Close++;
                    }
                    else
                    {
                        throw new Exception("Wait For Exit Timeout");
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Close Process Exception, Reason:\n{0}", ex.ToString());
                    if (Kill(new[] { process }, timeoutExitProcess) > 0)
                        stopResult.Kill++;    // 強制終止
                    else
                        stopResult.Fail++;    // 失敗
                }
            }
            return stopResult;
        }

        /// <summary>
        /// Finds the matching processes and then stops them; returns a fresh StopResult when
        /// nothing matches or the lookup throws.
        /// </summary>
        internal static StopResult Stop(string processName, string processPath, int timeoutCloseWindow, int timeoutExitProcess, string windowName, int windowNameCount, int findInterval, int findRetry)
        {
            StopResult result = new StopResult();
            try
            {
                Process[] processes = Find(processName, processPath);
                Logger.WriteLine(Logger.Loglevel.INFO, "Running Processes Number: {0}", processes.Length);
                if (processes.Length != 0)
                {
                    result = Stop(processes, timeoutCloseWindow, timeoutExitProcess, windowName, windowNameCount, findInterval, findRetry);
                    Logger.WriteLine(Logger.Loglevel.INFO, "Stop Processes Number: {0} {1} {2}", "{", result.ToString(), "}");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Stop Process Exception, Reason:\n{0}", ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Counts only processes confirmed gone. One still running after the timeout, or one whose
        /// Kill throws, is logged and not counted.
        /// </summary>
        internal static int Kill(Process[] processes, int timeoutExitProcess)
        {
            int killProcesses = 0;
            foreach (Process process in processes)
            {
                try
                {
                    process.Kill();
                    if (process.WaitForExit(timeoutExitProcess))
                    {
                        killProcesses++;
                        Logger.WriteLine(Logger.Loglevel.INFO, "Kill Process: {0}", process.Id);
                    }
                    else
                    {
                        throw new Exception("Wait For Exit Timeout");
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Kill Process Exception, Reason:\n{0}", ex.ToString());
                    continue;
                }
            }
            return killProcesses;
        }

        internal static int Kill(string processName, string processPath, int timeoutExitProcess)
        {
            int killProcesses = 0;
            try
            {
                Process[] processes = Find(processName, processPath);
                Logger.WriteLine(Logger.Loglevel.INFO, "Running Processes Number: {0}", processes.Length);
                if (processes.Length != 0)
                {
                    killProcesses = Kill(processes, timeoutExitProcess);
                    Logger.WriteLine(Logger.Loglevel.INFO, "Kill Processes Number: {0}", killProcesses);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Kill Process Exception, Reason:\n{0}", ex.ToString());
            }
            return killProcesses;
        }

        /// <summary>
        /// Starts processPath directly; UseShellExecute false means it must be an executable.
        /// Disposing the Process object after reading its Id does not end the child. Without a
        /// windowName, success means only that the start did not throw; with one, WaitForStart must
        /// see the window. Because startRetry defaults to 0, which makes WaitForStart return false
        /// at once, a caller passing windowName must also pass a positive startRetry.
        /// </summary>
        internal static bool Run(string processPath, bool verifySign, string processArgs, int startInterval = 0, int startRetry = 0, string windowName = null, int windowNameCount = 0)
        {
            // VerifySign error occurs when the file does not exist, need to use existence checking before.
            if (verifySign && !CertificatesHelper.IsSignLegal(processPath, null))
                return false;

            bool result = false;
            try
            {
                int? processId;
                using (Process process = new Process())
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo()
                    {
                        FileName = processPath,
                        Arguments = processArgs,
                        UseShellExecute = false,
                    };
                    process.StartInfo = startInfo;
                    process.Start();
                    processId = process.Id;
                }
                if (processId != null && windowName != null)
                {
                    result = WaitForStart(processId.Value, startInterval, startRetry, windowName, windowNameCount);
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Run Process Exception, Reason:\n{0}", ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Blocks with no timeout until the child exits, and only exit code 0 counts as success. A
        /// failed signature check, a failed start or any exception gives false.
        /// </summary>
        internal static bool RunAndWaitExit(string processPath, bool verifySign, string processArgs, bool createNoWindow = false)
        {
            if (verifySign && !CertificatesHelper.IsSignLegal(processPath, null))
                return false;

            bool result = false;
            try
            {
                using (Process process = new Process())
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo()
                    {
                        FileName = processPath,
                        Arguments = processArgs,
                        CreateNoWindow = createNoWindow,
                        UseShellExecute = false,
                    };
                    process.StartInfo = startInfo;
                    process.Start();
                    process.WaitForExit();
                    result = process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "RunAndWaitExit Process Exception, Reason:\n{0}", ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// Hands processPath to explorer.exe, so the program starts from the shell rather than as a
        /// child of this process. The Process object here tracks explorer.exe, so the program's id
        /// is never known. For that reason the start check, which runs only when both processName
        /// and windowName are given, searches by name and path instead of by id.
        /// </summary>
        internal static bool RunDeElevate(string processPath, bool verifySign, string processName = null, int startInterval = 0, int startRetry = 0, string windowName = null, int windowNameCount = 0)
        {
            if (verifySign && !CertificatesHelper.IsSignLegal(processPath, null))
                return false;

            bool result = false;
            try
            {
                using (Process process = new Process())
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo()
                    {
                        FileName = "explorer.exe",
                        Arguments = processPath,
                        UseShellExecute = false
                    };
                    process.StartInfo = startInfo;
                    process.Start();
                }
                // Can't wait for the process with the privilege is different from my own (Ex: run as Admin because of UAC)

                if (processName != null && windowName != null)
                {
                    result = WaitForStart(processPath, processName, startInterval, startRetry, windowName, windowNameCount);
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Run De-elevate Process Exception, Reason:\n{0}", ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// timeOutExitProcess defaults to 0. With 0, the wait on explorer.exe returns at once, and
        /// each matching process gets no time to exit before it is killed.
        /// </summary>
        internal static bool RunDeElevateAndWaitExit(string processPath, bool verifySign, string processName = null, int timeOutExitProcess = 0)
        {
            if (verifySign && !CertificatesHelper.IsSignLegal(processPath, null))
                return false;

            bool result = false;
            try
            {
                using (Process process = new Process())
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo()
                    {
                        FileName = "explorer.exe",
                        Arguments = processPath,
                        UseShellExecute = false
                    };
                    process.StartInfo = startInfo;
                    process.Start();
                    // Can't wait for the process with the privilege is different from my own (Ex: run as Admin because of UAC)
                    process.WaitForExit(timeOutExitProcess);
                }
                // Should calling with with Admin privilege.
                StopResult stopResult = Stop(Find(processName, processPath).Where(proc => proc.Id != Process.GetCurrentProcess().Id).ToArray(), 0, timeOutExitProcess, null, 0, 0, 0);
                // The search skips this process, closes no windows, and gives each match
                // timeOutExitProcess ms before killing it. Success means every match exited by
                // itself; finding none also succeeds, and any killed or failed match makes the
                // result false.
                result = stopResult.Fail == 0 && stopResult.Kill == 0;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "RunDeElevateAndWaitExit Process Exception, Reason:\n{0}", ex.ToString());
            }

            return result;
        }

        // Start Process + Check Window.
        internal static bool WaitForStart(int processID, int startInterval, int startRetry, string windowName, int windowNameCount)
        {
            // Makes up to startRetry attempts, and waits startInterval ms after each failed
            // attempt, the last one included. For example, startRetry 5 and startInterval 200 give
            // at most five scans over about one second, while startRetry 0 returns false without
            // looking. A process that has already exited is not found, so that attempt fails.
            bool startSuccessfully = false;
            try
            {
                // Retry
                for (int count = 0; count < startRetry; count++)
                {
                    Process process = Find(processID);
                    try
                    {
                        // findInterval 0 and findRetry 1 make FindWindowRetry scan exactly once
                        // without sleeping, so only this loop controls retries.
                        if (process != null && WindowHelper.FindWindowRetry(process, windowName, windowNameCount, 0, 1).Count > 0)
                            startSuccessfully = true;
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLine(Logger.Loglevel.ERROR, "Find Window Retry By Id Exception, Reason:\n{0}", ex.ToString());
                    }

                    // Check Window Break and go to next step.
                    if (startSuccessfully)
                        break;

                    // Waiting for start interval.
                    Task.Delay(startInterval).Wait();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Wait For Process Start By Id Exception, Reason:\n{0}", ex.ToString());
            }

            return startSuccessfully;
        }

        // Start Process + Check Window.
        internal static bool WaitForStart(string processPath, string processName, int startInterval, int startRetry, string windowName, int windowNameCount)
        {
            // Uses the same retry pattern as the id version, but scans every process matching name
            // and path on each attempt, and a window in any one of them is enough.
            bool startSuccessfully = false;
            try
            {
                // Retry
                for (int count = 0; count < startRetry; count++)
                {
                    foreach (Process process in Find(processName, processPath))
                    {
                        try
                        {
                            if (WindowHelper.FindWindowRetry(process, windowName, windowNameCount, 0, 1).Count > 0)
                                startSuccessfully = true;
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLine(Logger.Loglevel.ERROR, "Find Window Retry By Path Exception, Reason:\n{0}", ex.ToString());
                        }
                    }

                    // Check Window Break and go to next step.
                    if (startSuccessfully)
                        break;

                    // Waiting for start interval.
                    Task.Delay(startInterval).Wait();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Wait For Process Start By Path Exception, Reason:\n{0}", ex.ToString());
            }

            return startSuccessfully;
        }
    }
}
