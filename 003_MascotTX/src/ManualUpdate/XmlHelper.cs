/*
 * Builds the update-check request body and parses the reply. GenerateXml writes a protocol 3.0
 * request element containing an os element and one app element per package. Each app element
 * carries the installed version read from the registry and an empty updatecheck child. ParseXml
 * reads each app in the response and returns a Package only for apps offered an update. Both
 * methods log failures and return null when the whole operation fails.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Microsoft.Win32;

// The XML string format
// https://github.com/google/omaha/blob/master/doc/ServerProtocolV3.md
namespace Mascot_TX.ManualUpdate
{
    internal class XmlHelper
    {
        /// <summary>
        /// In each tuple, Item1 is the registry subkey name that holds the installed version and
        /// Item2 is the app id sent to the server. An empty list still yields a request holding
        /// only the os element.
        /// </summary>
        internal static string GenerateXml(List<Tuple<string, string>> packageList)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", null));

                // The session and request ids are fresh brace-wrapped, upper-case GUIDs on every
                // call.
                XmlElement xmlRequest = GenXmlElement(xmlDocument, "request", new Dictionary<string, string>
                {
                    { "protocol", "3.0" },
                    { "updater", Parameters.UpdaterName },
                    { "ismachine", "0" },
                    { "sessionid", Guid.NewGuid().ToString("B").ToUpper() },// SessionID : "{3BE327C1-749F-4F09-AF51-40FDEE6C2599}"; 
                    { "installsource", "manual" },
                    { "testsource", "auto" },
                    { "requestid", System.Guid.NewGuid().ToString("B").ToUpper() },// Request correlation identifier
                    { "dedup", "cr" },
                    { "domainjoined", "0" },
                });
                xmlDocument.AppendChild(xmlRequest);

                XmlElement xmlOS = GenXmlElement(xmlDocument, "os", new Dictionary<string, string>
                {
                    { "platform", "win" },
                    { "arch", "x64" },
                    { "version", "" },
                    { "sp", "" },
                });
                xmlRequest.AppendChild(xmlOS);

                foreach (var guidFind in packageList)
                {
                    xmlRequest.AppendChild(GenXmlElement(xmlDocument, guidFind.Item1, guidFind.Item2));
                }

                StringWriter stringWriter = new StringWriter();
                XmlWriter xmlWriter = XmlWriter.Create(stringWriter);

                xmlDocument.WriteTo(xmlWriter);
                // Flush pushes buffered output into the StringWriter; reading the builder before
                // it could return a truncated document.
                xmlWriter.Flush();

                return stringWriter.GetStringBuilder().ToString();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Generate XML Fail, Reason:\n{0}", ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// A missing registry version is sent as 0.0.0. The tag is beta when the test token switch
        /// is on, otherwise stable.
        /// </summary>
        private static XmlElement GenXmlElement(XmlDocument xmlDocument, string name, string guid)
        {
            string version = (string)RegistryHelper.Get(string.Format(@"{0}\{1}", AppInfo.ProgramRegSubKey, name), RegistryHive.LocalMachine, Parameters.ProgramRegVersion);
            XmlElement xmlApp = GenXmlElement(xmlDocument, "app", new Dictionary<string, string>
            {
                { "appid", guid },
                { "version", version ?? "0.0.0" },
                { "nextversion", "" },
                { "lang", "" },
                { "brand", "" },
                { "client", "" },
                { "tag", TestUpdate.IsTestToken ? "beta" : "stable" },
            });
            xmlApp.AppendChild(xmlDocument.CreateElement("updatecheck"));
            return xmlApp;
        }

        /// <summary>
        /// Creates an element and sets each pair as an attribute, writing values as given, empty
        /// strings included.
        /// </summary>
        private static XmlElement GenXmlElement(XmlDocument xmlDocument, string elementName, Dictionary<string, string> keyValues)
        {
            XmlElement xmlElement = xmlDocument.CreateElement(elementName);

            foreach (var key in keyValues)
            {
                xmlElement.SetAttribute(key.Key, key.Value);
            }

            return xmlElement;
        }

        /// <summary>
        /// Returns null only when the document cannot be loaded. A failure inside one app element
        /// is logged with its id and only that app is skipped, so the list can be shorter than the
        /// response.
        /// </summary>
        internal static List<Package> ParseXml(string xmlString)
        {
            try
            {
                List<Package> packages = new List<Package>();

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xmlString);
                var listNodeApp = xmlDocument.SelectNodes(@"/response/app");
                foreach (XmlNode node in listNodeApp)
                {
                    string appId = null;

                    try
                    {
                        appId = node.Attributes["appid"].Value;
                        Package package = new Package(appId);
                        XmlElement xmlUpdatecheck = node["updatecheck"];
                        package.Status = xmlUpdatecheck.GetAttribute("status").Equals("noupdate") ? UpdateStatus.NoUpdate : UpdateStatus.Update;

                        if (package.Status == UpdateStatus.Update)
                        {
                            XmlElement manifest = xmlUpdatecheck["manifest"];
                            // A missing manifest, packages, package or urls element makes the
                            // indexer return null, the next access throws, and this app is
                            // dropped. The URL resolves the package name against the codebase: a
                            // codebase ending in /files/ plus a.exe gives .../files/a.exe, while
                            // without the trailing slash the last segment is replaced. Size must
                            // parse as a uint, so a negative or larger value throws and drops the
                            // app.
                            XmlElement xmlPackage = manifest["packages"]["package"];
                            package.Version = manifest.GetAttribute("version");
                            package.Url = new Uri(new Uri(xmlUpdatecheck["urls"]["url"].GetAttribute("codebase")), xmlPackage.GetAttribute("name"));
                            package.Size = uint.Parse(xmlPackage.GetAttribute("size"));
                            package.Sha256 = xmlPackage.GetAttribute("hash_sha256");

                            // Apps with no update are never added.
                            packages.Add(package);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLog(LogType.ERROR_LOG, "Parse XML Fail, App ID: {0}, Reason:\n{1}", appId, ex.ToString());
                    }
                }

                return packages;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Parse XML Fail, Reason:\n{0}", ex.ToString());
            }

            return null;
        }
    }
}
