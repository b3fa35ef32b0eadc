/*
 * Converts loosely typed values such as registry data, returning the given default when the value
 * is null or the conversion throws.
 */
using System;

namespace SetupLibrary
{
    class Converter
    {
        internal static bool ToBoolean(object value, bool _default)
        {
            try
            {
                // For example, the string "1" makes Convert.ToBoolean throw FormatException, so
                // the default comes back.
                return value == null ? _default : Convert.ToBoolean(value);
            }
            catch { }

            return _default;
        }

        internal static string ToString(object value, string _default)
        {
            try
            {
                return value == null ? _default : Convert.ToString(value);
            }
            catch { }

            return _default;
        }

        internal static int ToInt32(object value, int _default)
        {
            try
            {
                return value == null ? _default : Convert.ToInt32(value);
            }
            catch { }

            return _default;
        }
    }
}
