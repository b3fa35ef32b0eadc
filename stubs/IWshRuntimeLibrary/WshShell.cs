// Stand-in for WScript.Shell (Windows Script Host's IWshRuntimeLibrary COM object), which Setup.exe
// uses to make the desktop shortcut. Mono has no COM, so Shortcut.Create falls back to this class
// where Marshal.GetTypeFromCLSID is unsupported. Save writes the shortcut as a plain INI-like text
// file ([Shortcut] with TargetPath= and WorkingDirectory=), not the binary Windows .lnk format.
using System.IO;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// The shell object: makes shortcut objects.
    /// </summary>
    public class WshShell
    {
        /// <summary>
        /// A shortcut to be saved at pathLink.
        /// </summary>
        public WshShortcut CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    /// <summary>
    /// A shortcut file: its target and working folder, written by Save.
    /// </summary>
    public class WshShortcut
    {
        private readonly string FullName;

        internal WshShortcut(string pathLink)
        {
            FullName = pathLink;
        }

        public string TargetPath { get; set; } = "";

        public string WorkingDirectory { get; set; } = "";

        /// <summary>
        /// Writes the shortcut file, replacing one already there.
        /// </summary>
        public void Save()
        {
            File.WriteAllText(FullName, $"[Shortcut]\r\nTargetPath={TargetPath}\r\nWorkingDirectory={WorkingDirectory}\r\n");
        }
    }
}
