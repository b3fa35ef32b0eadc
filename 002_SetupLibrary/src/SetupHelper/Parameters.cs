/*
 * Holds the paths, registry keys and names the setup helper uses, derived from one selected
 * application and the standard Windows folders. Static initializers run in textual order when the
 * class is first touched, so later fields such as AppProgramDataDir and ProcessPath build on
 * earlier ones. The install folder is read from the registry once and cached.
 */
using System;
using System.IO;
using System.Linq;
using SetupLibrary;

namespace SetupHelper
{
    class Parameters
    {
        enum App
        {
            TxMascot,
            VirtualPet
        }

        /// <summary>
        /// Selects the application that AppName, SeriesPackageId and every derived path below refer
        /// to.
        /// </summary>
        private static readonly App MainApp = App.TxMascot;

        internal static string AppName /* Constant */
        {
            get => MainApp switch
            {
                App.TxMascot => "TX Mascot",
                App.VirtualPet => "Virtual Pet",
                _ => string.Empty,
            };
            set { }
        }

        internal static string ExeName /* Constant */
        {
            get => $"{AppName}.exe";
            set { }
        }

        internal static string SeriesPackageId /* Constant */
        {
            get => MainApp switch
            {
                App.TxMascot => "{B9B6590E-885B-4856-B123-A6CB814ADB1B}",
                App.VirtualPet => "{3CBE43CB-C5F5-4F58-90A3-9504AED3EAA1}",
                _ => string.Empty,
            };
            set { }
        }

        /// <summary>
        /// %ProgramW6432% names the 64-bit Program Files folder even inside a 32-bit process.
        /// </summary>
        internal static readonly string ProgramFileDir =
            Environment.ExpandEnvironmentVariables("%ProgramW6432%");
        internal static readonly string ProgramDataDir =
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        internal static readonly string CommonDesktopDir =
            Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
        internal static readonly string UserDesktopDir =
            Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        internal static readonly string LocalAppDataDir =
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        internal static readonly string CompanyName = "BRIVERIA";
        internal static readonly string IntegrateDllPath =
            Path.Combine(ProgramDataDir, CompanyName, "GamingCenterLib", "TXControl.dll");

        /// <summary>
        /// The trailing backslash is kept, giving
        /// &lt;ProgramData&gt;\&lt;CompanyName&gt;\&lt;AppName&gt;\ as the folder Clean.ProgramData
        /// deletes.
        /// </summary>
        internal static readonly string AppProgramDataDir =
            Path.Combine(ProgramDataDir, CompanyName, $"{AppName}\\");
        internal static readonly string AppLocalAppDataDir =
            Path.Combine(LocalAppDataDir, CompanyName, $"{AppName}\\");

        internal static readonly string ProgramRegSubKey = $@"SOFTWARE\{CompanyName}\{AppName}";
        /// <summary>
        /// This is the cache for AppProgramFileDir, and it must stay declared above ProcessPath.
        /// Initializers run in order, so a later null assignment would discard the value that
        /// ProcessPath's initializer stored.
        /// </summary>
        private static string program_file_dir = null;

        /* Collected from registry */
        internal static string AppProgramFileDir
            => program_file_dir == null ? program_file_dir = Converter.ToString(Registry.Get(ProgramRegSubKey, "InstalledDir"), Path.Combine(ProgramFileDir, CompanyName, $"{AppName}\\")) : program_file_dir;

        /* For terminate process, stop service */
        internal static string ProcessPath = Path.Combine(AppProgramFileDir, ExeName);
        /// <summary>
        /// Milliseconds handed to Processes.Kill by MsiUpdate and Uninstall.
        /// </summary>
        internal static int timeOutExitProcess = 10000; // 10s

        internal static readonly string RlsRegSubKey = $@"SOFTWARE\{CompanyName}\RLSinfo\Clients";
        /// <summary>
        /// One client key for the normal build and one with a " Debug" suffix; Uninstall deletes
        /// both.
        /// </summary>
        internal static readonly string RlsRegistrys = $@"{RlsRegSubKey}\{AppName}";
        internal static readonly string RlsDbgRegistrys = $@"{RlsRegSubKey}\{AppName} Debug";
        internal static readonly string RlsIniFile = "RLSSetting.ini";
        internal static readonly string RlsIniFileSec = "FileName";
        internal static readonly string RlsIniFileVal = "value";

        internal static readonly string ManualUpdateArg = "-m";
    }
}
