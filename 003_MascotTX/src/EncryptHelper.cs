using System;

namespace Mascot_TX
{
    /// <summary>
    /// Encrypted dialog content is not supported by this build: only plain-JSON dialog configs
    /// are shipped, and no decoder is included.
    /// </summary>
    public static class EncryptHelper
    {
        /// <summary>
        /// Always throws NotSupportedException. JsonHelper.LoadDialogContentConfig catches it,
        /// logs it and keeps an empty package.
        /// </summary>
        public static string DecryptByDES(string base64Text, string key)
        {
            throw new NotSupportedException("Encrypted dialog content is not supported.");
        }
    }
}
