/*
 * Drives the static Logger through its lifecycle: a message before init or after close is dropped,
 * and of the messages in between only the warning reaches the enabled warning level and is
 * written, to "t.log" in init's folder. The second test shows init returning nonzero when that
 * file is already open for writing elsewhere.
 */
using System.IO;
using Mascot_TX;
using Xunit;

namespace MascotTX.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void WritesFromInitToCloseAtTheEnabledLevelOnly()
        {
            // The folder is not created here, so init must create it for the read below to find
            // t.log.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Logger.log_error("before init");
            Assert.Equal(0, Logger.init("t", dir));
            Logger.enable(LogType.WARNING_LOG);
            Logger.WriteLog(LogType.WARNING_LOG, "warning {0}", 1);
            Logger.log_info("below the level", "C", "M");
            Logger.close();
            Logger.WriteLog(LogType.ERROR_LOG, "after close");

            string text = File.ReadAllText(Path.Combine(dir, "t.log"));
            // Expected format: the level in brackets, the calling method's full name, then the
            // message with {0} filled in as 1.
            Assert.Contains("[WARNING] MascotTX.Tests.LoggerTests.WritesFromInitToCloseAtTheEnabledLevelOnly : warning 1", text);
            Assert.DoesNotContain("below the level", text);
            Assert.DoesNotContain("before init", text);
            Assert.DoesNotContain("after close", text);
        }

        [Fact]
        public void InitFailsOnAFileHeldByAnotherWriter()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // FileShare.Read forbids other writers, so init cannot open t.log for writing while
            // this stream is open.
            using (new FileStream(Path.Combine(dir, "t.log"), FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                Assert.NotEqual(0, Logger.init("t", dir));
            }
        }
    }
}
