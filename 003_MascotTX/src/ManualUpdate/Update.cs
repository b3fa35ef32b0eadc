using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Mascot_TX.ManualUpdate
{
    /// <summary>
    /// The manual update: asks the update server for the installed components, downloads the
    /// packages it offers and hands them to Setup.exe (job=manualupdate).
    /// </summary>
    public class Update
    {
        private static int isUpdating = 0;

        /// <summary>
        /// True while UpdatePackages runs.
        /// </summary>
        public static bool IsUpdating()
        {
            return isUpdating != 0;
        }

        /// <summary>
        /// Checks, downloads and installs the available packages. An empty list given to available
        /// means up to date, and after is then not called. Any failure calls after(false).
        /// </summary>
        /// <param name="reserved">Callers pass 0; it is not used.</param>
        public static async Task<bool> UpdatePackages(int reserved, Action<List<Package>> available, Action<uint> progress, Action before, Action<bool> after)
        {
            if (Interlocked.Exchange(ref isUpdating, 1) != 0)
            {
                return false;
            }

            bool result = false;
            try
            {
                List<Package> packages = await CheckPackages(TestUpdate.IsTestServer ? Parameters.OmahaUrlTest : Parameters.OmahaUrlProd);
                if (packages != null)
                {
                    available(packages);
                    if (packages.Count == 0)
                    {
                        return true;
                    }

                    List<string> files = await DownloadPackages(packages, progress);
                    if (files != null)
                    {
                        before();
                        result = RunSetup(files);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Update Packages Exception, Reason:\n{0}", ex.ToString());
            }
            finally
            {
                Interlocked.Exchange(ref isUpdating, 0);
            }

            after(result);
            return result;
        }

        /// <summary>
        /// Posts the installed components (the subkeys of AppInfo.ProgramRegSubKey with a Guid) to
        /// the update server and returns the packages with an update, or null on failure.
        /// </summary>
        internal static async Task<List<Package>> CheckPackages(string url)
        {
            List<Tuple<string, string>> packageList = new List<Tuple<string, string>>();
            foreach (string name in RegistryHelper.GetSubKeys(AppInfo.ProgramRegSubKey, RegistryHive.LocalMachine) ?? new string[0])
            {
                string guid = RegistryHelper.Get(string.Format(@"{0}\{1}", AppInfo.ProgramRegSubKey, name), RegistryHive.LocalMachine, Parameters.ProgramRegGuid) as string;
                if (guid != null)
                {
                    packageList.Add(Tuple.Create(name, guid));
                }
            }

            string request = XmlHelper.GenerateXml(packageList);
            string response = request == null ? null : await Request.PostWithXml(url, request);
            return response == null ? null : XmlHelper.ParseXml(response);
        }

        /// <summary>
        /// Downloads the packages into a cleared Parameters.DownloadFolder. Returns their paths, or
        /// null when a download fails or a file's size or SHA-256 is not the expected one.
        /// </summary>
        internal static async Task<List<string>> DownloadPackages(List<Package> packages, Action<uint> progress)
        {
            try
            {
                if (Directory.Exists(Parameters.DownloadFolder))
                {
                    Directory.Delete(Parameters.DownloadFolder, true);
                }
                Directory.CreateDirectory(Parameters.DownloadFolder);

                List<string> files = new List<string>();
                UpdatePercenteage updatePercenteage = new UpdatePercenteage();
                long totalBytes = packages.Sum(package => package.Size);
                long downloadedBytes = 0;
                foreach (Package package in packages)
                {
                    string filePath = Path.Combine(Parameters.DownloadFolder, package.FileName);
                    if (!await Request.Download(package.Url, filePath, DownloadProgressChanged, downloadedBytes, totalBytes, updatePercenteage, progress) || !VerifyPackage(package, filePath))
                    {
                        return null;
                    }

                    downloadedBytes += package.Size;
                    files.Add(filePath);
                }

                return files;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Download Packages Exception, Reason:\n{0}", ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// Reports the overall percentage when it has grown.
        /// </summary>
        private static bool DownloadProgressChanged(long receivedBytes, long totalBytes, UpdatePercenteage updatePercenteage, Action<uint> progress)
        {
            uint percenteage = totalBytes > 0 ? (uint)Math.Min(100, receivedBytes * 100 / totalBytes) : 0;
            lock (updatePercenteage)
            {
                if (percenteage <= updatePercenteage.Percenteage)
                {
                    return false;
                }

                updatePercenteage.Percenteage = percenteage;
                progress(percenteage);
            }

            return true;
        }

        private static bool VerifyPackage(Package package, string filePath)
        {
            using (FileStream stream = File.OpenRead(filePath))
            using (SHA256 sha256 = SHA256.Create())
            {
                string hash = BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", "");
                if (stream.Length == package.Size && string.Equals(hash, package.Sha256, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                Logger.WriteLog(LogType.ERROR_LOG, "Verify Package Fail, Package: {0}, File Size: {1}, File Sha256: {2}", package, stream.Length, hash);
            }

            return false;
        }

        /// <summary>
        /// The packages argument of Setup.exe: the base64 of the BinaryFormatter-serialized list.
        /// </summary>
        internal static string SerializePackageList(List<string> packages)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, packages);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// Runs Setup.exe beside the app elevated with job=manualupdate and waits for it.
        /// </summary>
        private static bool RunSetup(List<string> packages)
        {
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = Path.Combine(AppInfo.BaseDir, Parameters.SetupName);
                    process.StartInfo.Arguments = string.Format("job=manualupdate packages={0}", SerializePackageList(packages));
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.Verb = "runas";
                    process.Start();
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Run Setup Exception, Reason:\n{0}", ex.ToString());
            }

            return false;
        }
    }
}
