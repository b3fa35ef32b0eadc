/*
 * Sends an XML body by HTTP POST and returns the response text, and downloads a file to disk while
 * reporting progress. Both methods log any exception and return a failure value, null or false,
 * instead of throwing.
 */
using System;
using System.Net.Http;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Mascot_TX.ManualUpdate
{
    internal class Request
    {
        /// <summary>
        /// The response body is returned whatever the HTTP status, since PostAsync does not throw
        /// on error codes. A null result means the request itself failed.
        /// </summary>
        internal static async Task<string> PostWithXml(string reqestUrl, string xmlString)
        {
            string response = null;

            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                using (HttpClient request = new HttpClient())
                using (StringContent content = new StringContent(xmlString, Encoding.UTF8, "text/xml"))
                using (HttpResponseMessage responseMessage = await request.PostAsync(reqestUrl, content))
                {
                    response = await responseMessage.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Post With Xml Exception, Url: {0}, Xml: {1}, Reason:\n{2}", reqestUrl, xmlString, ex.ToString());
            }

            return response;
        }

        /// <summary>
        /// Returns true only after the whole file has been written. downloadedBytes is an offset
        /// added to each progress event: with 500 bytes already counted and 200 received, the
        /// callback sees 700 of totalBytes, so progress continues a running total.
        /// </summary>
        internal static async Task<bool> Download(Uri fileUrl, string filePath, Func<long, long, UpdatePercenteage, Action<uint>, bool> downloadProgressChangedCallback, long downloadedBytes, long totalBytes, UpdatePercenteage updatePercenteage, Action<uint> downloadProgressCallback)
        {
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadProgressChanged += (sender, eventArgs) =>
                    {
                        downloadProgressChangedCallback(downloadedBytes + eventArgs.BytesReceived, totalBytes, updatePercenteage, downloadProgressCallback);
                    };

                    await webClient.DownloadFileTaskAsync(fileUrl, filePath);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Download File Exception, Url: {0}, Path: {1}, Reason:\n{2}", fileUrl, filePath, ex.ToString());
            }

            return false;
        }
    }
}
