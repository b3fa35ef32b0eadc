/*
 * Reads the user's first preferred language and home region from the Windows globalization
 * preferences and caches each in a static field on first access. It also looks up strings by key
 * in the application's resource dictionary.
 */
using System;
using Windows.System.UserProfile;

namespace Mascot_TX
{
    /// <summary>
    /// 取得多國語言的資訊
    /// </summary>
    class MultiLanguageHelper
    {
        public static string CurrentCulture
        {
            get
            {
                // Read once and cached, so a later change to the user's language list is seen only
                // after a restart. Index 0 is the most preferred language.
                if (string.IsNullOrEmpty(_CurrentCulture))
                {
                    _CurrentCulture = GlobalizationPreferences.Languages[0];
                }
                return _CurrentCulture;
            }
        }
        private static string _CurrentCulture = string.Empty;

        public static string CurrentGeographicRegion
        {
            get
            {
                if (string.IsNullOrEmpty(_CurrentGeographicRegion))
                {
                    _CurrentGeographicRegion = GlobalizationPreferences.HomeGeographicRegion;
                }
                return _CurrentGeographicRegion;
            }
        }
        /// <summary>
        /// Public, unlike the culture field, so other code can assign it; a non-empty value set
        /// before the first read is returned instead of the system region.
        /// </summary>
        public static string _CurrentGeographicRegion = string.Empty;

        public static string GetString(string Key)
        {
            string result = string.Empty;
            try
            {
                // A resource of any other type makes the cast throw; the exception is logged and
                // the empty string is returned.
                result = (string)App.Current.Resources[Key];
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return result;
        }
    }
}
