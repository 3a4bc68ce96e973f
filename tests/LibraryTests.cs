using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using ComponentsDiagnoser;
using Ionic.BZip2;
using Ixtelin.GameScannerCommon;
using Xunit;

namespace Tests
{
    public class ComponentsDiagnoserTests
    {
        static readonly byte[] Dll = { 0x4d, 0x5a, 1, 2, 3, 4, 5 };
        static string Md5(byte[] data) => BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", "").ToLowerInvariant();

        static void InNewCurrentDirectory()
        {
            // the diagnoser puts its temporary folder and the DLL under the current directory
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(TestEnv.NewDir(), "app")).FullName;
        }

        [Fact]
        public void DetectDll_ComparesFileAndMd5()
        {
            InNewCurrentDirectory();
            File.WriteAllBytes(Path.Combine(Environment.CurrentDirectory, "a.dll"), Dll);
            var diagnose = ComponentFactory.GetComponentsDiagnose();

            Assert.Equal(DetectResults.Success, diagnose.DetectDll("a.dll", "1.0", Md5(Dll)));
            Assert.Equal(DetectResults.DifferentMd5, diagnose.DetectDll("a.dll", "1.0", Md5(new byte[] { 1 })));
            Assert.Equal(DetectResults.NotFound, diagnose.DetectDll("b.dll", "1.0", Md5(Dll)));
        }

        // serves each request, on its own thread, with what `served` gives for the requested name
        static string Serve(HttpListener http, Func<string, byte[]> served)
        {
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            var port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            http.Prefixes.Add($"http://localhost:{port}/");
            http.Start();
            AsyncCallback next = null;
            next = r =>
            {
                var ctx = http.EndGetContext(r);
                http.BeginGetContext(next, null);
                var body = served(ctx.Request.Url.AbsolutePath.TrimStart('/'));
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            };
            http.BeginGetContext(next, null);
            return $"http://localhost:{port}/";
        }

        static ComponentDownloadInfo Download(byte[] served, DownloadFileType type, string md5, string name = "a.dll")
        {
            InNewCurrentDirectory();
            Directory.CreateDirectory(Path.Combine(Environment.CurrentDirectory, "lib"));
            using (var http = new HttpListener())
            {
                var url = Serve(http, _ => served);
                var diagnose = ComponentFactory.GetComponentsDiagnose();
                ComponentDownloadInfo done = null;
                var completed = new ManualResetEventSlim();
                diagnose.DownloadCompleted += (s, info) => { done = info; completed.Set(); };
                Assert.True(diagnose.DownloadDll(name, url + name, "lib", "1.0", md5, type));
                Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
                return done;
            }
        }

        [Fact]
        public void DownloadDll_TwoAtOnce_TheFirstToFinishLeavesTheOtherItsTemporaryFolder()
        {
            InNewCurrentDirectory();
            Directory.CreateDirectory(Path.Combine(Environment.CurrentDirectory, "lib"));
            var aDone = new ManualResetEventSlim();
            var bAdded = new ManualResetEventSlim();
            using (var http = new HttpListener())
            {
                // a.dll is sent once b.dll is on the list, and b.dll only once a.dll has been moved into place
                var url = Serve(http, name => { (name == "b.dll" ? aDone : bAdded).Wait(TimeSpan.FromSeconds(30)); return Dll; });
                var diagnose = ComponentFactory.GetComponentsDiagnose();
                ComponentDownloadInfo done = null;
                var completed = new ManualResetEventSlim();
                diagnose.DownloadProcessChanged += (s, info) => { foreach (var item in info.Downlist) if (item.Name == "a.dll" && item.Status == DownloadStatus.Completed) aDone.Set(); };
                diagnose.DownloadCompleted += (s, info) => { done = info; completed.Set(); };
                ComponentFactory.GetComponentsDiagnose().DownloadDll("w.dll", "", "lib", "1.0", ""); // the first call is slow
                for (var ms = DateTime.Now.Millisecond; ms == DateTime.Now.Millisecond;) { } // both started in the same millisecond
                diagnose.DownloadDll("a.dll", url + "a.dll", "lib", "1.0", Md5(Dll));
                diagnose.DownloadDll("b.dll", url + "b.dll", "lib", "1.0", Md5(Dll));
                bAdded.Set();
                Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
                Assert.Equal(DownloadStatus.Completed, done.Status);
                Assert.Equal(Dll, File.ReadAllBytes(Path.Combine(Environment.CurrentDirectory, "lib", "b.dll")));
            }
        }

        [Fact]
        public void DownloadDll_NormalFile()
        {
            var info = Download(Dll, DownloadFileType.Normal, Md5(Dll));
            Assert.Equal(DownloadStatus.Completed, info.Status);
            Assert.Equal(Dll, File.ReadAllBytes(Path.Combine(Environment.CurrentDirectory, "lib", "a.dll")));
        }

        [Fact]
        public void DownloadDll_ZipFile()
        {
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var entry = archive.CreateEntry("a.dll").Open())
                entry.Write(Dll, 0, Dll.Length);

            var info = Download(zip.ToArray(), DownloadFileType.Zip, Md5(Dll));
            Assert.Equal(DownloadStatus.Completed, info.Status);
            Assert.Equal(Dll, File.ReadAllBytes(Path.Combine(Environment.CurrentDirectory, "lib", "a.dll")));
        }

        [Fact]
        public void DownloadDll_WrongMd5_IsAnErrorAndLeavesNoFile()
        {
            var info = Download(Dll, DownloadFileType.Normal, Md5(new byte[] { 1 }));
            Assert.Equal(DownloadStatus.Error, info.Status);
            Assert.Contains(info.Downlist, item => item.Error == DownloadErrors.Md5);
            Assert.False(File.Exists(Path.Combine(Environment.CurrentDirectory, "lib", "a.dll")));
        }

        [Fact]
        public void ZipHelper_Bz2RoundTrip()
        {
            var packed = new MemoryStream();
            using (var bz2 = new BZip2OutputStream(packed, true))
                bz2.Write(Dll, 0, Dll.Length);
            packed.Position = 0;
            var unpacked = new MemoryStream();

            ZipHelper.Bz2Decompress(packed, unpacked);

            Assert.Equal(Dll, unpacked.ToArray());
        }
    }

    public class GameScannerCommonTests
    {
        [Fact]
        public void ScanDataModel_BytesRoundTrip()
        {
            var model = new ScannedGameSignatureList
            {
                ScanCompleted = true,
                GameSignatureList = new System.Collections.Generic.List<GameSignature> { new GameSignature { DisplayName = "Game", LaunchExe = @"C:\Games\game.exe" } }
            };

            var bytes = Common.SerializeObject2Bytes(typeof(ScannedGameSignatureList), model);
            var back = (ScannedGameSignatureList)Common.DeserializeBytes2Object(typeof(ScannedGameSignatureList), bytes);

            Assert.True(back.ScanCompleted);
            Assert.Equal("Game", back.GameSignatureList[0].DisplayName);
            Assert.Equal(@"C:\Games\game.exe", back.GameSignatureList[0].LaunchExe);
        }
    }
}
