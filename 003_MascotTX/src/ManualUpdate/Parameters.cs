/*
 * Holds fixed names used by the manual update code: the service endpoints, updater name, download
 * folder, setup file name and registry value names.
 */
using System.IO;
using System.Linq;

namespace Mascot_TX.ManualUpdate
{
    class Parameters
    {
        internal static readonly string OmahaUrlProd = "https://update.example/service/update2";
        internal static readonly string OmahaUrlTest = "https://update-test.example/service/update2";

        /// <summary>
        /// Removes all whitespace from the app name, so "My App" becomes "MyApp".
        /// </summary>
        internal static readonly string UpdaterName = new string(AppInfo.AppName.Where(c => !char.IsWhiteSpace(c)).ToArray());
        /// <summary>
        /// The folder lies inside the user temp path and ends with a backslash.
        /// </summary>
        internal static readonly string DownloadFolder = Path.Combine(Path.GetTempPath(), string.Format(@"{0} Packages\", AppInfo.AppName));

        internal static readonly string SetupName = "Setup.exe";

        internal static readonly string ProgramRegGuid = "Guid";
        internal static readonly string ProgramRegVersion = "Version";
        internal static readonly string ProgramRegTestToken = "TestToken";
        internal static readonly string ProgramRegTestServer = "TestServer";
    }
}
