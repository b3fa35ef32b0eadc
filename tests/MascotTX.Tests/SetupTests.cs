using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Text.RegularExpressions;
using Xunit;

namespace MascotTX.Tests
{
    /// <summary>
    /// Setup.exe's jobs, run as a user runs them (`mono Setup.exe job=...`), each in a child process
    /// with its own registry (MONO_REGISTRY_PATH), HOME and folders. Mono maps CommonApplicationData
    /// to /usr/share, so the log, ProgramData and TXControl.dll are there for every run.
    /// </summary>
    public class SetupTests : IDisposable
    {
        // Setup.exe's build output, same configuration and framework as this assembly (CodeBase: xunit shadow-copies).
        private static readonly string SetupExe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(SetupTests).Assembly.CodeBase).LocalPath)
            .Replace(Path.Combine("tests", "MascotTX.Tests"), Path.Combine("002_SetupLibrary", "src", "SetupHelper")), "Setup.exe");
        /// <summary>
        /// Keys are written hive first; RegKey splits at the first backslash, keeping the hive's
        /// case and lower-casing the rest.
        /// </summary>
        private const string AppKey = @"LocalMachine\SOFTWARE\BRIVERIA\TX Mascot";
        private const string RlsKey = @"LocalMachine\SOFTWARE\BRIVERIA\RLSinfo\Clients";
        /// <summary>
        /// A new random folder per test-class instance, so tests share no registry, home or
        /// desktop; Dispose deletes it.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Processes StartApp launched, kept so Dispose can kill them.
        /// </summary>
        private readonly List<Process> started = new List<Process>();

        private string Home => Path.Combine(dir, "home");
        private string App => Path.Combine(dir, "app");

        public SetupTests()
        {
            // Creating Home also creates dir, which Run uses as the working directory.
            Directory.CreateDirectory(Home);
        }

        public void Dispose()
        {
            // Only still-running processes are killed; each would otherwise sleep its full 60
            // seconds.
            foreach (Process p in started.Where(p => !p.HasExited))
                p.Kill();
            Directory.Delete(dir, true);
        }

        // Mono keeps each registry key as a folder under MONO_REGISTRY_PATH/<hive>, lower-cased, its values in values.xml.
        private string RegKey(string key) => Path.Combine(dir, "reg", key.Substring(0, key.IndexOf('\\')), key.Substring(key.IndexOf('\\') + 1).ToLowerInvariant().Replace('\\', '/'));

        private void SetReg(string key, string name, string value)
        {
            // The hive keeps its case; for AppKey the folder is reg/LocalMachine/ followed by the
            // rest of the key lower-cased, with slashes for backslashes.
            Directory.CreateDirectory(RegKey(key));
            // The file is rewritten whole, so a key holds only the last value set; Escape keeps a
            // path with & or < valid XML.
            File.WriteAllText(Path.Combine(RegKey(key), "values.xml"), $"<values><value name=\"{name}\" type=\"string\">{SecurityElement.Escape(value)}</value></values>");
        }

        // Runs the job in `dir` (Mono's common desktop is "", so .lnk files are made there) and returns what it logged.
        private string Run(string exe, params string[] args)
        {
            // The log name carries Setup.exe's assembly version, read from the file's metadata
            // without loading it.
            string log = $"/usr/share/BRIVERIA/TX Mascot/Log/Installer/Setup_{AssemblyName.GetAssemblyName(SetupExe).Version}.log";
            // The log lies outside dir and outlives each run, so its current length marks where
            // this run's text starts; 0 when it does not exist yet.
            long start = File.Exists(log) ? new FileInfo(log).Length : 0;
            // Every argument, exe included, is quoted, so "shortcut=..." with its space arrives as
            // one argument: mono "…/Setup.exe" "job=install" "shortcut=…".
            ProcessStartInfo psi = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => $"\"{a}\"")))
            {
                UseShellExecute = false,
                WorkingDirectory = dir
            };
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "reg");
            psi.EnvironmentVariables["HOME"] = Home;
            // With the XDG variables gone, the child's per-user folders follow HOME alone, which
            // the Desktop and .local/share paths below rely on.
            psi.EnvironmentVariables.Remove("XDG_DATA_HOME");
            psi.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            using (Process p = Process.Start(psi))
            {
                // A job that hangs past 60 seconds or exits nonzero fails the test; even malformed
                // arguments must exit 0.
                Assert.True(p.WaitForExit(60000));
                Assert.Equal(0, p.ExitCode);
            }
            // ReadWrite sharing allows reading while a writer still holds the log; seeking to
            // start drops earlier runs' text.
            using (FileStream s = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                s.Position = start;
                return new StreamReader(s).ReadToEnd();
            }
        }

        // A native process named "TX Mascot" (Mono names it after its file, less ".exe"): a copy of sleep.
        private Process StartApp(string folder)
        {
            Directory.CreateDirectory(folder);
            File.Copy("/bin/sleep", Path.Combine(folder, "TX Mascot.exe"));
            // The argument 60 keeps the sleep copy alive well past the job's run.
            Process p = Process.Start(new ProcessStartInfo(Path.Combine(folder, "TX Mascot.exe"), "60") { UseShellExecute = false });
            started.Add(p);
            return p;
        }

        [Fact]
        public void InstallCreatesShortcutToInstalledApp()
        {
            // Without InstalledDir the shortcut points into the default program folder.
            Run(SetupExe, "job=install", "shortcut=TX Mascot");
            // Shortcuts are plain text here: key=value lines ending in CRLF, so TargetPath is
            // matched as exact text.
            Assert.Contains("TargetPath=%ProgramW6432%/BRIVERIA/TX Mascot\\/TX Mascot.exe\r\n", File.ReadAllText(Path.Combine(dir, "TX Mascot.lnk")));
            // After InstalledDir is set, the second install must point both TargetPath and
            // WorkingDirectory into App.
            SetReg(AppKey, "InstalledDir", App);
            Assert.Contains("Create Shortcut Success", Run(SetupExe, "job=install", "shortcut=TX Mascot"));
            string lnk = File.ReadAllText(Path.Combine(dir, "TX Mascot.lnk"));
            Assert.Contains($"TargetPath={Path.Combine(App, "TX Mascot.exe")}\r\n", lnk);
            Assert.Contains($"WorkingDirectory={App}\r\n", lnk);
        }

        [Fact]
        public void MsiUpdateKillsAppAtInstalledPathOnly()
        {
            SetReg(AppKey, "InstalledDir", App);
            // Both processes share one name; only the one whose file lies under InstalledDir may
            // be killed.
            Process app = StartApp(App), other = StartApp(Path.Combine(dir, "other"));
            Run(SetupExe, "job=msiupdate");
            Assert.True(app.WaitForExit(10000));
            Assert.False(other.HasExited);
        }

        [Fact]
        public void UninstallRemovesShortcutsKeysAndProgramFilesButItself()
        {
            // Clean.ProgramFile acts only on a folder ending in \TX Mascot\: on Linux a plain name.
            string installed = Path.Combine(dir, @"pf\TX Mascot\"), setup = Path.Combine(installed, "Setup.exe");
            Directory.CreateDirectory(Path.Combine(installed, "Data"));
            File.WriteAllText(Path.Combine(installed, "Data", "a.png"), "");
            File.WriteAllText(Path.Combine(installed, "TX Mascot.exe"), "");
            File.Copy(SetupExe, setup);
            SetReg(AppKey, "InstalledDir", installed);
            // Two per-user copies of the app key under separate SIDs and two client entries; the
            // "Other" entry added next must survive.
            string[] gone = { @"Users\S-1-5-18\SOFTWARE\BRIVERIA\TX Mascot", @"Users\S-1-5-21-7\SOFTWARE\BRIVERIA\TX Mascot", RlsKey + @"\TX Mascot", RlsKey + @"\TX Mascot Debug" };
            foreach (string key in gone.Append(RlsKey + @"\Other"))
                SetReg(key, "Value", "1");
            // One shortcut on Mono's common desktop (the working directory) and one on the
            // per-user Desktop under HOME.
            string[] lnks = { Path.Combine(dir, "TX Mascot.lnk"), Path.Combine(Home, "Desktop", "TX Mascot.lnk") };
            Directory.CreateDirectory(Path.Combine(Home, "Desktop"));
            foreach (string lnk in lnks)
                File.WriteAllText(lnk, "");

            // Setup runs from the copy inside the installed folder, which is the one entry left
            // afterwards.
            Run(setup, "job=uninstall", "shortcut=TX Mascot");

            Assert.All(lnks, lnk => Assert.False(File.Exists(lnk)));
            Assert.All(gone, key => Assert.False(Directory.Exists(RegKey(key))));
            Assert.True(Directory.Exists(RegKey(RlsKey + @"\Other")));
            Assert.Equal(new[] { setup }, Directory.GetFileSystemEntries(installed));
        }

        [Fact]
        public void CleanupRemovesDataFoldersAndTXControlOnceSeriesUninstalled()
        {
            // The folder names as the code spells them; the trailing \ is a plain character here.
            string[] data = { @"/usr/share/BRIVERIA/TX Mascot\", Path.Combine(Home, @".local/share/BRIVERIA/TX Mascot\") };
            foreach (string folder in data)
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "a.log"), "");
            }
            string dll = "/usr/share/BRIVERIA/GamingCenterLib/TXControl.dll";
            Directory.CreateDirectory(Path.GetDirectoryName(dll));
            File.WriteAllText(dll, "");
            // While this uninstall key exists the product series counts as installed, so the first
            // cleanup keeps TXControl.dll.
            string series = @"LocalMachine\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B9B6590E-885B-4856-B123-A6CB814ADB1B}";
            SetReg(series, "DisplayVersion", "1.0.0");

            Run(SetupExe, "job=cleanup");
            Assert.All(data, folder => Assert.False(Directory.Exists(folder)));
            Assert.True(File.Exists(dll));

            // Deleting the key's folder removes the series, so the second cleanup deletes the dll.
            Directory.Delete(RegKey(series), true);
            Run(SetupExe, "job=cleanup");
            Assert.False(File.Exists(dll));
        }

        [Fact]
        public void ManualUpdateExtractsUnsignedPackageButNeverRunsIt()
        {
            // The package's exe is an unsigned copy of Setup.exe: it would run here and exit 0.
            string zip = Path.Combine(dir, "pkg.zip");
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                archive.CreateEntryFromFile(SetupExe, "Update.exe");
            MemoryStream list = new MemoryStream();
            // The packages argument is a binary-serialized List<string> of zip paths,
            // Base64-encoded.
            new BinaryFormatter().Serialize(list, new List<string> { zip });

            string log = Run(SetupExe, "job=manualupdate", "packages=" + Convert.ToBase64String(list.ToArray()));

            // The package is extracted beside the zip into a folder named after it, pkg for
            // pkg.zip.
            Assert.True(File.Exists(Path.Combine(dir, "pkg", "Update.exe")));
            Assert.Contains("Manual Update Result: False", log);
            Assert.Single(Regex.Matches(log, "Setup Start")); // the package exe never started
        }

        [Fact]
        public void ConverterReturnsDefaultForNull()
        {
            // Called in-process: a null input yields the given default.
            Assert.True(SetupLibrary.Converter.ToBoolean(null, true));
            Assert.Equal(7, SetupLibrary.Converter.ToInt32(null, 7));
        }

        [Fact]
        public void MissingOrMalformedArgumentsAreLogged()
        {
            // "job" with no "=value" cannot be parsed; "job=install" without shortcut= leaves the
            // file name null.
            Assert.Contains("Parse Arguments Fail", Run(SetupExe, "job"));
            Assert.Contains("File name is null", Run(SetupExe, "job=install"));
        }
    }
}
