/*
 * Decides whether a signed file may be run by applying three checks in order, stopping at the
 * first failure. First, the signer certificate embedded in the file must build a chain. Second,
 * WinVerifyTrust must accept the file's Authenticode signature and hash. Third, the signer's
 * simple name must match an allowed name. IsSignLegal drives these checks and records each passing
 * path in the static CheckedFile list, so a later call for the same path, compared ignoring case,
 * returns true without checking again. Revocation is not checked at either certificate stage, and
 * expiry is tolerated at both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace SetupLibrary
{
    public class CertificatesHelper
    {
        /// <summary>
        /// Default allowed signer names, used when IsSignLegal receives a null legalCN; matching
        /// against them ignores case.
        /// </summary>
        private static readonly List<string> CN_BRIVERIA_List = new List<string>
        {
            // BRIVERIA cerfiticate CN List
            "ObroDor Computer Inc.",
            "OBRODOR COMPUTER INCORPORATION"
        };

        /// <summary>
        /// Shared by all callers for the life of the process, and only paths that passed every
        /// check are added. Nothing here removes entries, so a file that changes after its first
        /// pass is not checked again.
        /// </summary>
        public static List<string> CheckedFile = new List<string>();

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, IntPtr pWVTData);

        // True if Pass, false if not pass
        public static bool IsSignLegal(string filePath, object legalCN)
        {
            Logger.WriteLine(Logger.Loglevel.DEBUG, "Start verified file : {0}", filePath);

            try
            {
                // A path already cached passes at once; because the comparison ignores case,
                // C:\App\a.exe and c:\app\A.EXE share one entry.
                if (CheckedFile.Any(x => string.Equals(x, filePath, StringComparison.OrdinalIgnoreCase)))
                {
                    Logger.WriteLine(Logger.Loglevel.DEBUG, "File verified OK (Exist) : {0}", filePath);
                    return true;
                }

                // Loads the signer certificate from the file's embedded signature; an unsigned or
                // missing file makes this throw, and the catch turns that into false.
                X509Certificate2 certificate2 = new X509Certificate2(filePath);
                if (CertVerify(certificate2, filePath) && AuthenticodeVerify(filePath))
                {
                    string certCN = certificate2.GetNameInfo(X509NameType.SimpleName, false);
                    if (legalCN == null)
                        legalCN = CN_BRIVERIA_List;

                    // The exact runtime type is tested, so only a string or a List<string> itself
                    // is accepted. Any other type, including a subclass or a string array, falls
                    // to the final else and fails.
                    if (legalCN.GetType() == typeof(string))
                    {
                        string cn = (string)legalCN;
                        if (!string.Equals(certCN, cn, StringComparison.OrdinalIgnoreCase))
                        {
                            Logger.WriteLine(Logger.Loglevel.ERROR, "Error : Check CN fail. certCN : {0}, legalCN : {1}", certCN, cn);
                            return false;
                        }
                    }
                    else if (legalCN.GetType() == typeof(List<string>))
                    {
                        List<string> cnList = (List<string>)legalCN;
                        bool isChecked = false;
                        // Passes when any entry equals the name ignoring case; an empty list never
                        // passes.
                        foreach (string cn in cnList)
                        {
                            if (string.Equals(certCN, cn, StringComparison.OrdinalIgnoreCase))
                            {
                                isChecked = true;
                            }
                        }
                        if (!isChecked)
                        {
                            Logger.WriteLine(Logger.Loglevel.ERROR, "Error : Check CN fail. certCN : {0}, legalCN type : {1}", certCN, legalCN.GetType().ToString());

                            foreach (string cn in cnList)
                            {
                                Logger.WriteLine(Logger.Loglevel.ERROR, "Error : Check CN fail. certCN : {0}, legalCN ({1}) : {2}", certCN, cnList.IndexOf(cn).ToString(), cn);
                            }

                            return false;
                        }
                    }
                    else
                    {
                        Logger.WriteLine(Logger.Loglevel.ERROR, "Error : Type of legalCN is not valid. certCN type : {0}", legalCN.GetType().ToString());
                        return false;
                    }
                }
                else
                {
                    Logger.WriteLine(Logger.Loglevel.ERROR, "Error : (X509Certificate2) Verify the cert fail. " + filePath);
                    return false;
                }

            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Error : " + e.ToString());
                Logger.WriteLine(Logger.Loglevel.ERROR, "Error : The certificate file does not exist.The certificate is invalid. " + filePath);
                return false;
            }
            CheckedFile.Add(filePath);
            Logger.WriteLine(Logger.Loglevel.DEBUG, "File verified OK : {0}", filePath);
            return true;
        }

        // Checks the Authenticode signature of the file, including its content hash.
        internal static bool AuthenticodeVerify(string filePath)
        {
            // Builds WINTRUST_FILE_INFO and WINTRUST_DATA by hand, using offsets that follow the
            // pointer size p, padding included. On 64-bit, p is 8, so fileInfoSize is 32, dataSize
            // is 88, the union pointer sits at 40 and dwProvFlags at 72. On 32-bit these are 16,
            // 52, 24 and 40.
            int p = IntPtr.Size;
            int fileInfoSize = 4 * p;       // WINTRUST_FILE_INFO
            int dataSize = 9 * p + 16;      // WINTRUST_DATA
            IntPtr path = Marshal.StringToHGlobalUni(filePath);
            IntPtr fileInfo = Marshal.AllocHGlobal(fileInfoSize);
            IntPtr data = Marshal.AllocHGlobal(dataSize);
            try
            {
                // AllocHGlobal does not clear memory, so both blocks are zeroed first; every field
                // not written below, such as the file handle and the state action, stays 0 or
                // null.
                Marshal.Copy(new byte[fileInfoSize], 0, fileInfo, fileInfoSize);
                Marshal.Copy(new byte[dataSize], 0, data, dataSize);
                Marshal.WriteInt32(fileInfo, 0, fileInfoSize);
                Marshal.WriteIntPtr(fileInfo, p, path);
                Marshal.WriteInt32(data, 0, dataSize);
                Marshal.WriteInt32(data, 3 * p, 2);             // WTD_UI_NONE
                Marshal.WriteInt32(data, 3 * p + 4, 0);         // WTD_REVOKE_NONE
                Marshal.WriteInt32(data, 3 * p + 8, 1);         // WTD_CHOICE_FILE
                Marshal.WriteIntPtr(data, 4 * p + 8, fileInfo);
                Marshal.WriteInt32(data, 8 * p + 8, 0x10);      // WTD_REVOCATION_CHECK_NONE
                // The generic Authenticode policy checks the signature and that the file's content
                // still matches its signed hash.
                Guid action = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE"); // WINTRUST_ACTION_GENERIC_VERIFY_V2
                int result = WinVerifyTrust(IntPtr.Zero, ref action, data);
                // Use Valid certificate even it expires
                return result == 0 || result == unchecked((int)0x800B0101);
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Error : " + e.ToString());
                return false;
            }
            finally
            {
                // Runs in finally so that all three blocks are released whether the call returns
                // or throws.
                Marshal.FreeHGlobal(data);
                Marshal.FreeHGlobal(fileInfo);
                Marshal.FreeHGlobal(path);
            }
        }

        // Checks whether the certificate has been issued by a Valid CA.
        private static bool CertVerify(X509Certificate2 x509Certificate2, string filePath)
        {
            try
            {
                using (X509Chain chain = new X509Chain())
                {
                    // Use Valid certificate even it expires
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    // An expired or not-yet-valid signer still builds, but other chain errors,
                    // such as an untrusted root, still make Build return false.
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;

                    // Return TRUE if certificate is valid
                    return chain.Build(x509Certificate2);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Error : " + e.ToString());
                return false;
            }
        }
    }
}
