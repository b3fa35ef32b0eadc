using System.IO;
using Mascot_TX;
using Xunit;

namespace MascotTX.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void WritesAtEnabledLevel()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Assert.Equal(0, Logger.init("t", dir));
            Logger.enable(LOG_LEVEL.WARNING);
            Logger.WriteLog(LogType.WARNING_LOG, "warn {0}", 1);
            Logger.WriteLog(LogType.INFO_LOG, "info");
            Assert.NotEqual(0, Logger.init("t", dir));
            Logger.close();
            string text = File.ReadAllText(Path.Combine(dir, "t.log"));
            Assert.Contains("warn 1", text);
            Assert.DoesNotContain("info", text);
        }
    }
}
