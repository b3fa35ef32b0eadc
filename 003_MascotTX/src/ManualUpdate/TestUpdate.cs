/*
 * Reads two on/off switches from the local machine registry under the program key and caches each
 * one once it is found.
 */
using Microsoft.Win32;

namespace Mascot_TX.ManualUpdate
{
    public class TestUpdate
    {
        static bool? isTestToken;
        static bool? isTestServer;

        static internal bool IsTestToken
        {
            get
            {
                // A missing value leaves the cache unset, so the registry is read again on every
                // access and false is returned. A present value is cached for the life of the
                // process, and it is true only for "On" in any letter case.
                if (!isTestToken.HasValue)
                {
                    var regValue = RegistryHelper.Get(AppInfo.ProgramRegSubKey, RegistryHive.LocalMachine, Parameters.ProgramRegTestToken);
                    if (regValue != null)
                    {
                        isTestToken = string.Compare((string)regValue, "On", true) == 0;
                    }
                }

                return isTestToken ?? false;
            }
        }

        static internal bool IsTestServer
        {
            get
            {
                if (!isTestServer.HasValue)
                {
                    var regValue = RegistryHelper.Get(AppInfo.ProgramRegSubKey, RegistryHive.LocalMachine, Parameters.ProgramRegTestServer);
                    if (regValue != null)
                    {
                        isTestServer = string.Compare((string)regValue, "On", true) == 0;
                    }
                }

                return isTestServer ?? false;
            }
        }
    }
}
