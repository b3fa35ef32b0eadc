/*
 * Defines the log level flags and the shared logging state. Each level is its own bit, from 0x01
 * to 0x40, so levels combine with bitwise OR. ALL_LOG is -1, which has every bit set.
 * GlobalVariable holds the common lock, stream, writer and paths, which start as null or empty.
 */
using System.IO;

namespace Mascot_TX
{
    internal class LogType
    {
        public const int ERROR_LOG = 0x01;
        public const int WARNING_LOG = 0x02;

        public const int INFO_LOG = 0x04;
        public const int TRACE_LOG = 0x08;
        public const int DEBUG_LOG = 0x10;
        public const int FATAL_LOG = 0x20;
        public const int VERBOSE_LOG = 0x40;

        public const int ALL_LOG = -1;
    }

    internal static class GlobalVariable
    {
        public static bool gInit = false;
        public static int gFlag = 0;
        public static object gLogLock = new object();
        public static FileStream gLogStream = null;
        public static StreamWriter gLogWriter = null;

        public static string gModuleName = string.Empty;
        public static string gLogDir = string.Empty;
        public static string gLogFilePath = string.Empty;
    }
}
