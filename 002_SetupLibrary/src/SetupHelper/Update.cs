/*
 * Runs a manual update from a list of zip packages given on the command line. The list arrives as
 * Base64 text of a BinaryFormatter-serialized List<string>, decoded with a binder that admits only
 * that list and strings. Each package is unpacked beside itself, and an executable is chosen from
 * its RLS INI setting or else the first .exe found. Those executables are run and awaited in list
 * order, and the result is true only if every started run succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using SetupLibrary;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace SetupHelper
{
    class Update
    {
        internal static bool ManualUpdate(string sPackageList)
        {
            bool result = true; // Default update success
            // A null or undecodable list yields an empty list, so nothing runs and the result
            // stays true.
            List<string> packages = DeserializePackageList(sPackageList);

            string[] sortedPackages = packages.ToArray();
            Logger.WriteLine(Logger.Loglevel.INFO, "All Manual Update Packages: [{0}]", string.Join(", ", sortedPackages));
            for (int i = 0; i < sortedPackages.Length; i++)
            {
                string packageExePath = ExtractPackage(sortedPackages[i]);
                // The second argument counts the packages still to come, so three packages receive
                // "-m -2", "-m -1" and "-m -0". A package whose extraction gives null is logged
                // and skipped without changing result.
                if (packageExePath != null)
                    result &= Processes.RunAndWaitExit(packageExePath, true, $"{Parameters.ManualUpdateArg} -{sortedPackages.Length - i - 1}", false);
                else
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Invalid Signature of Package: {0}", sortedPackages[i]);
            }

            Logger.WriteLine(Logger.Loglevel.INFO, "Manual Update Result: {0}", result);
            return result;
        }

        private static List<string> DeserializePackageList(string packageList)
        {
            try
            {
                byte[] package = Convert.FromBase64String(packageList);

                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new PackageListBinder();
                MemoryStream stream = new MemoryStream(package, 0, package.Length);
                // The constructor already filled the stream, and Write leaves Position at the end.
                // It must be reset to 0 before Deserialize reads.
                stream.Write(package, 0, package.Length);
                stream.Position = 0;
                return (List<string>)formatter.Deserialize(stream);
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Deserialize Package List Exception, Reason:\n{0}", e.ToString());
            }

            return new List<string>();
        }

        // Only the package list types may be created while deserializing
        private sealed class PackageListBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Types are matched by full type name only; the assembly name is ignored.
                if (typeName == typeof(List<string>).FullName)
                    return typeof(List<string>);
                if (typeName == typeof(string).FullName)
                    return typeof(string);

                // The exception escapes Deserialize and is caught in DeserializePackageList, which
                // then returns an empty list.
                throw new SerializationException($"Unexpected type in package list: {typeName}");
            }
        }

        private static string ExtractPackage(string compressPackage)
        {
            try
            {
                // string.Equals compares ordinally, so only a lowercase .zip extension is
                // accepted.
                if (Path.GetExtension(compressPackage).Equals(".zip"))
                {
                    // Unpacks into a sibling folder named after the archive, so <dir>\pkg.zip goes
                    // to <dir>\pkg. ExtractToDirectory throws if a file it would write already
                    // exists, so a leftover folder leads to the catch and a null result.
                    string decompressFolder = Path.Combine(Path.GetDirectoryName(compressPackage), Path.GetFileNameWithoutExtension(compressPackage));
                    string extractFolder = decompressFolder;

                    // Extract the package
                    ZipFile.ExtractToDirectory(compressPackage, extractFolder);

                    // Check any specified RLS configure
                    string rlsIniFile = Path.Combine(extractFolder, Parameters.RlsIniFile);
                    if (File.Exists(rlsIniFile))
                    {
                        Logger.WriteLine(Logger.Loglevel.DEBUG, "Find INI File In First Level Folder");
                    }
                    else
                    {
                        // Sometimes original binaries are packaged in another folder, not directly in root folder of the package
                        foreach (string folder in Directory.GetDirectories(extractFolder))
                        {
                            // The combined path equals folder itself, and the first subfolder
                            // holding the INI file wins. If none holds it, extractFolder is left
                            // at the last subfolder and the INI check below fails.
                            extractFolder = Path.Combine(decompressFolder, new DirectoryInfo(folder).Name);
                            rlsIniFile = Path.Combine(extractFolder, Parameters.RlsIniFile);
                            if (File.Exists(rlsIniFile))
                            {
                                Logger.WriteLine(Logger.Loglevel.DEBUG, "Find INI File In Second Level Folder");
                                break;
                            }
                        }
                    }

                    if (File.Exists(rlsIniFile))
                    {
                        // A missing key gives an empty string, so Path.Combine yields
                        // extractFolder itself. File.Exists reports false for a folder, so the
                        // code falls through to the first-executable search.
                        string specifiedPackage = IniFile.Read(rlsIniFile, Parameters.RlsIniFileSec, Parameters.RlsIniFileVal);
                        if (specifiedPackage == null)
                            Logger.WriteLine(Logger.Loglevel.INFO, "Invalid INI File Format");
                        else
                        {
                            specifiedPackage = Path.Combine(extractFolder, specifiedPackage);
                            if (File.Exists(specifiedPackage))
                            {
                                Logger.WriteLine(Logger.Loglevel.INFO, "Get Specified Executable Success: {0}", specifiedPackage);
                                return specifiedPackage;
                            }
                            else
                                Logger.WriteLine(Logger.Loglevel.INFO, "Get Specified Executable Fail: {0}", specifiedPackage);
                        }
                    }
                    else
                        Logger.WriteLine(Logger.Loglevel.INFO, "Find INI File Fail");

                    // Get first executable
                    foreach (string s in Directory.GetFiles(decompressFolder, "*", SearchOption.AllDirectories))
                    {
                        // This searches the whole unpacked tree, not just extractFolder. The first
                        // .exe in Directory.GetFiles order wins, and the extension match is
                        // case-sensitive.
                        if (Path.GetExtension(s).Equals(".exe"))
                        {
                            Logger.WriteLine(Logger.Loglevel.INFO, "Get First Executable Success: {0}", s);
                            return s;
                        }
                    }

                    Logger.WriteLine(Logger.Loglevel.ERROR, "Extract Package Fail, File: {0}", compressPackage);
                }
                else
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Unsupported Package Type, File: {0}", compressPackage);
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Extract Package Exception, Reason:\n{0}", e.ToString());
            }

            return null;
        }
    }
}
