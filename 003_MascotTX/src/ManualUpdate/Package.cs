/*
 * Holds one update-check result for an app: its status and, when an update exists, the version,
 * download URL, size and SHA-256 text.
 */
using System;
using System.IO;

namespace Mascot_TX.ManualUpdate
{
    public class Package
    {
        public Package(string appid)
        {
            AppId = appid;
        }

        public string AppId { get; }
        public UpdateStatus Status { get; set; }

        public string Version { get; set; }
        public Uri Url { get; set; }
        public long Size { get; set; }
        public string Sha256 { get; set; }

        /// <summary>
        /// Get the file name url part
        /// </summary>
        public string FileName
        {
            get
            {
                // Returns the last segment of the URL's local path, for example a.exe for
                // .../files/a.exe, or null when no URL is set.
                if (Url == null || Url.LocalPath == null)
                {
                    return null;
                }
                return Path.GetFileName(Url.LocalPath);
            }
        }

        public override string ToString()
        {
            // NoUpdate prints only the id and status. Any other status prints every field inside
            // literal braces, which the doubled {{ }} produce.
            return Status == UpdateStatus.NoUpdate ? $@"AppId: {AppId}, Status: {Status}" : $@"{{AppId: {AppId}, Status: {Status}, Version: {Version}, Url: {Url}, Size: {Size}, Sha256: {Sha256}}}";
        }
    }
}
