/*
 * Decides whether a file's signing certificate is acceptable for setup. It loads the certificate
 * from the file, builds its chain, requires a separate Authenticode check, and then matches the
 * certificate's simple name against one allowed name or a list of allowed names. Paths that pass
 * are remembered in a static list, so later calls for the same path return true at once. Any
 * exception during checking is logged and turned into a false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SetupHelper
{
    public class CertificatesHelper
    {
        /// <summary>
        /// Holds the paths that passed every check. Paths are matched case-insensitively, added
        /// only on success, and shared by all callers for the life of the process.
        /// </summary>
        public static List<string> CheckedFile = new List<string>();

        /// <summary>
        /// legalCN must be exactly a string or exactly a List&lt;string&gt;, and any other runtime
        /// type fails. A null legalCN throws inside the try and ends as false.
        /// </summary>
        public static bool IsSignLegal(string filePath, Object legalCN)
        {
            SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.DEBUG, "Start verified file : {0}", filePath);

            try
            {
                // A cached path returns true without reloading the certificate or repeating the
                // chain and Authenticode checks.
                if (CheckedFile.Any(x => string.Equals(x, filePath, StringComparison.OrdinalIgnoreCase)))
                {
                    SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.DEBUG, "File verified OK (Exist) : {0}", filePath);
                    return true;
                }

                // Loading from a signed file yields the certificate that signed it. An unsigned or
                // unreadable file throws, and the catch below reports it.
                System.Security.Cryptography.X509Certificates.X509Certificate2 x509 = new System.Security.Cryptography.X509Certificates.X509Certificate2(filePath);

                // The chain build and the Authenticode check must both pass before the name is
                // compared. Because of the &&, AuthenticodeVerify runs only if the chain builds.
                if (certVerify(x509, filePath) && SetupLibrary.CertificatesHelper.AuthenticodeVerify(filePath))
                {
                    // Passing false takes the simple name from the subject rather than the issuer.
                    string certCN = x509.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false);

                    if (legalCN.GetType() == typeof(string))
                    {
                        string checkCN = (string)legalCN;
                        if (!string.Equals(certCN, checkCN, StringComparison.OrdinalIgnoreCase))
                        {
                            SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "Error : Check CN fail. certCN : {0}, legalCN : {1}", certCN, checkCN);
                            return false;
                        }
                    }
                    else if (legalCN.GetType() == typeof(List<string>))
                    {
                        List<string> checkCNs = (List<string>)legalCN;
                        bool checkAnyCN = false;
                        // The loop does not stop at the first match; it only records whether any
                        // entry equals certCN ignoring case. For example, certCN "Setup Signer"
                        // matches the list entry "SETUP SIGNER".
                        foreach (var v in checkCNs)
                        {
                            if (string.Equals(certCN, v, StringComparison.OrdinalIgnoreCase))
                            {
                                checkAnyCN = true;
                            }
                        }
                        if (!checkAnyCN)
                        {
                            SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "Error : Check CN fail. certCN : {0}, legalCN type : {1}", certCN, legalCN.GetType().ToString());
                            foreach (var v in checkCNs)
                            {
                                // IndexOf returns the first position of a value, so duplicate
                                // entries log the same index.
                                SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "Error : Check CN fail. certCN : {0}, legalCN ({1}) : {2}", certCN, checkCNs.IndexOf(v).ToString(), v);
                            }
                            return false;
                        }
                    }
                    else
                    {
                        SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "Error : Type of legalCN is not valid. certCN type : {0}", legalCN.GetType().ToString());
                        return false;
                    }
                }
                else
                {
                    SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "Error : (X509Certificate2) Verify the cert fail. " + filePath);
                    return false;
                }
            }
            catch (Exception e)
            {
                SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "Error : " + e.ToString());
                SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "Error : The certificate file does not exist."
                                                                                + "The certificate is invalid. " + filePath);
                return false;
            }

            // This point is reached only after a name check passed, so only fully verified paths
            // enter the cache.
            CheckedFile.Add(filePath);
            SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.DEBUG, "File verified OK : {0}", filePath);
            return true;
        }

        /// <summary>
        /// Builds a chain for the certificate without revocation lookups and ignores expired or
        /// not-yet-valid dates, returning the result of Build. Exceptions are logged and treated as
        /// failure.
        /// </summary>
        private static bool certVerify(System.Security.Cryptography.X509Certificates.X509Certificate2 x509Certificate2, string filePath)
        {
            try
            {
                using (System.Security.Cryptography.X509Certificates.X509Chain chain = new System.Security.Cryptography.X509Certificates.X509Chain())
                {
                    chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck;
                    chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreNotTimeValid;
                    return chain.Build(x509Certificate2);
                }
            }
            catch (Exception e)
            {
                SetupLibrary.Logger.WriteLine(SetupLibrary.Logger.Loglevel.ERROR, "Error : " + e.ToString());
                return false;
            }
        }
    }
}
