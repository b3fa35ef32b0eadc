using Mascot_TX;
using Xunit;

namespace MascotTX.Tests
{
    /// <summary>
    /// The app's RegistryHelper on Mono's registry. It only reads HKLM here; the per-user flag
    /// lands in $HOME/.mono/registry.
    /// </summary>
    public class RegistryTests
    {
        [Fact]
        public void StartUpIsNotReportedSetWhenTheRunEntryIsNotWritten()
        {
            // reg.exe cannot start here, as when the user declines the elevation prompt.
            Assert.False(RegistryHelper.SetWindowsStartUp(true));
            Assert.False(RegistryHelper.GetWindowsStartUp());
        }
    }
}
