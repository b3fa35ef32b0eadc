// Stand-in for Windows.System.UserProfile.GlobalizationPreferences of the Windows Runtime, which a
// net48 build cannot reference here. It answers from the culture and region the process runs
// with (CultureInfo.CurrentUICulture, RegionInfo.CurrentRegion).
using System.Collections.Generic;
using System.Globalization;

namespace Windows.System.UserProfile
{
    /// <summary>
    /// The user's language and region.
    /// </summary>
    public static class GlobalizationPreferences
    {
        /// <summary>
        /// The user's UI language, e.g. "zh-TW", as the only entry.
        /// </summary>
        public static IReadOnlyList<string> Languages
        {
            get { return new[] { CultureInfo.CurrentUICulture.Name }; }
        }

        /// <summary>
        /// The user's home region as a two-letter code, e.g. "TW".
        /// </summary>
        public static string HomeGeographicRegion
        {
            get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; }
        }
    }
}
