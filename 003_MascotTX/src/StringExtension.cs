using System;
using System.Text.RegularExpressions;

namespace Mascot_TX
{
    /// <summary>
    /// String checks used by the config loaders.
    /// </summary>
    public static class StringExtension
    {
        private static readonly Regex base64Pattern = new Regex(@"^[a-zA-Z0-9\+/]*={0,2}$", RegexOptions.Compiled);

        /// <summary>
        /// True when the trimmed text is Base64: a length that is a multiple of 4, only Base64
        /// characters, and Convert accepts it. JSON text fails the character check.
        /// </summary>
        public static bool isBase64(this string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    return false;
                }
                string trimmed = text.Trim();
                if (trimmed.Length == 0 || trimmed.Length % 4 != 0 || !base64Pattern.IsMatch(trimmed))
                {
                    return false;
                }
                Convert.FromBase64String(trimmed);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
