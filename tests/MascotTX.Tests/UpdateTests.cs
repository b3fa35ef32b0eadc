/*
 * Exercises the manual update code against a real HTTP exchange: each test starts a LocalServer
 * whose reply comes from a callback, then calls Update methods against its URL. The checks cover
 * parsing the update answer into Package objects, downloading with progress reports and hash
 * checking, and whether a package list serialized here is decoded the same way by the setup tool's
 * own reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Mascot_TX.ManualUpdate;
using Xunit;

namespace MascotTX.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// The update server of the tests: an HttpListener on 127.0.0.1 at a free port picked here.
        /// </summary>
        private sealed class LocalServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            public readonly string Url;
            public string LastRequest;

            public LocalServer(Func<byte[]> answer)
            {
                // Binding a TcpListener to port 0 lets the system pick a free port; it is stopped
                // before the HttpListener takes that port.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
                probe.Stop();
                listener.Prefixes.Add(Url);
                listener.Start();
                // Requests are served one at a time on a background task until Dispose closes the
                // listener.
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // The request body is stored so tests can check what the client sent.
                        LastRequest = new StreamReader(context.Request.InputStream).ReadToEnd();
                        // The callback is called for every request, so a test can change the reply
                        // between calls.
                        byte[] body = answer();
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        [Fact]
        public async Task CheckPackages_ParsesUpdateAnswerIntoPackages()
        {
            // The reply must contain the server's own URL, so it is only filled in after the
            // server exists; the lambda reads the variable's current value on each request.
            string answer = null;
            using (LocalServer server = new LocalServer(() => Encoding.UTF8.GetBytes(answer)))
            {
                answer = $@"<response protocol=""3.0"">
                    <app appid=""{{A}}""><updatecheck status=""ok""><urls><url codebase=""{server.Url}pkg/""/></urls>
                        <manifest version=""2.0.0""><packages><package name=""A.zip"" size=""12"" hash_sha256=""ab12""/></packages></manifest></updatecheck></app>
                    <app appid=""{{B}}""><updatecheck status=""noupdate""/></app></response>";
                // Only app {A} has status ok, so only it yields a package; the noupdate app {B} is
                // skipped.
                Package package = Assert.Single(await Update.CheckPackages(server.Url));
                Assert.Contains(@"<request protocol=""3.0""", server.LastRequest);
                Assert.Equal("{A}", package.AppId);
                Assert.Equal("2.0.0", package.Version);
                // The package URL is the codebase joined with the package name.
                Assert.Equal(new Uri(server.Url + "pkg/A.zip"), package.Url);
                Assert.Equal(12, package.Size);
                Assert.Equal("ab12", package.Sha256);

                // A well-formed answer with no update gives an empty list, which is different from
                // the null returned on failure.
                answer = @"<response protocol=""3.0""><app appid=""{B}""><updatecheck status=""noupdate""/></app></response>";
                Assert.Empty(await Update.CheckPackages(server.Url));

                // Not an answer at all: a failure, not "up to date".
                answer = "Bad Gateway";
                Assert.Null(await Update.CheckPackages(server.Url));
            }
        }

        [Fact]
        public async Task DownloadPackages_RefusesFileWhoseSha256Differs()
        {
            byte[] content = Encoding.ASCII.GetBytes("package content");
            using (LocalServer server = new LocalServer(() => content))
            using (SHA256 sha256 = SHA256.Create())
            {
                Package package = new Package("{A}")
                {
                    Status = UpdateStatus.Update,
                    Url = new Uri(server.Url + "A.zip"),
                    Size = content.Length,
                    Sha256 = BitConverter.ToString(sha256.ComputeHash(content)).Replace("-", "").ToLower(),
                };
                List<uint> reported = new List<uint>();
                // The progress callback may run on another thread, so the list is locked on every
                // access.
                List<string> files = await Update.DownloadPackages(new List<Package> { package }, percent => { lock (reported) reported.Add(percent); });
                Assert.Equal(new[] { Path.Combine(Parameters.DownloadFolder, "A.zip") }, files);
                Assert.Equal(content, File.ReadAllBytes(files[0]));
                // The 100% report may come after the download task completes, so the test waits up
                // to five seconds for it.
                Assert.True(SpinWait.SpinUntil(() => { lock (reported) return reported.Contains(100u); }, 5000));

                package.Sha256 = new string('0', 64);
                // With a digest that differs from the content's, the whole download gives null
                // rather than a file list.
                Assert.Null(await Update.DownloadPackages(new List<Package> { package }, percent => { }));
            }
        }

        [Fact]
        public void PackageList_DecodesWithSetupToolReader()
        {
            // The name with a space checks that the serialized form keeps spaces inside names.
            List<string> packages = new List<string> { Path.Combine(Parameters.DownloadFolder, "A.zip"), Path.Combine(Parameters.DownloadFolder, "B C.zip") };
            // Setup.exe is copied beside TX Mascot.exe; CodeBase is that folder even when the runner shadow-copies.
            string setup = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Update).Assembly.CodeBase).LocalPath), Parameters.SetupName);
            // The reader is private and static in the setup assembly, so it is found and called
            // through reflection.
            MethodInfo reader = Assembly.LoadFrom(setup)
                .GetType("SetupHelper.Update").GetMethod("DeserializePackageList", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal(packages, (List<string>)reader.Invoke(null, new object[] { Update.SerializePackageList(packages) }));
        }
    }
}
