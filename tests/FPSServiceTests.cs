using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.StreamingWrappers;
using Xunit;

namespace Tests
{
    // The component reads its default paths from the entry assembly, so InitModule runs in the
    // example program, as the host would start it.
    public class FPSServiceTests
    {
        static string InitModule(string config)
        {
            var file = Path.Combine(TestEnv.NewDir(), "user-config.json");
            File.WriteAllText(file, config);
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            var start = new ProcessStartInfo("mono", "FPSServiceExample.exe \"" + file + "\"")
            {
                WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void InitModule_LoadsTheGivenConfigAndFallsBackToTheDefaultsOnABrokenOne()
        {
            var loaded = InitModule(@"{""FPSConfig"":{""IsShowFPS"":false,""Color"":""#FF0000""},""CommonConfig"":{""MicVolume"":80},
                ""CaptureConfig"":{""ScreenshotConfig"":{},""VideoCaptureConfig"":{}},""ShortcutKeyConfig"":{""ScreenshotHotkey"":""80,1,0,1""}}");
            Assert.Contains(@"""Color"":""#FF0000""", loaded);
            Assert.Contains(@"""MicVolume"":80", loaded);
            Assert.Contains(@"""ScreenshotHotkey"":""80,1,0,1""", loaded);
            Assert.Contains(@"""StreamingTitles"":{}", loaded);

            var noHotkeysNorCapture = InitModule(@"{""FPSConfig"":{""IsShowFPS"":false}}");
            Assert.Contains(@"""ScreenshotHotkey"":""67,1,0,1""", noHotkeysNorCapture);

            var fallback = InitModule("{not json");
            Assert.Contains(@"""IsShowFPS"":true", fallback);
            Assert.Contains(@"""ScreenshotHotkey"":""67,1,0,1""", fallback);
        }

        // A platform's login answer: the Hitbox token for streamer/secret, the YouTube token for the code 4/0Aabc.
        static HttpListener LoginServer()
        {
            var http = new HttpListener();
            http.Prefixes.Add("http://localhost:18093/");
            http.Start();
            Task.Run(() =>
            {
                while (http.IsListening)
                {
                    var ctx = http.GetContext();
                    var body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    var answer = ctx.Request.Url.AbsolutePath == "/hitbox/auth/token" && body.Contains("\"login\":\"streamer\"") && body.Contains("\"pass\":\"secret\"") ? "{\"authToken\":\"hb-token\"}"
                        : ctx.Request.Url.AbsolutePath == "/oauth2/token" && body.Contains("code=4%2F0Aabc&") ? "{\"access_token\":\"yt-token\"}" : null;
                    ctx.Response.StatusCode = answer == null ? 400 : 200;
                    var bytes = Encoding.UTF8.GetBytes(answer ?? "{}");
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            });
            return http;
        }

        static IStreamingWrapper Wrapper(string name)
        {
            return (IStreamingWrapper)Activator.CreateInstance(typeof(FPSService).Assembly.GetType("Ixtelin.Component.FPSServiceEx.StreamingWrappers." + name), true);
        }

        [Fact]
        public void HitboxLogin_TurnsUserNameAndPasswordIntoTheToken()
        {
            using (LoginServer())
            {
                var hitbox = Wrapper("HitboxWrapper");
                var code = hitbox.GetAuthCodeAsync(new StreamingLoginParameter { UserName = "streamer", Password = "secret" }).Result.Result;
                Assert.Equal(Tuple.Create("hb-token", true), code);
                Assert.Equal("hb-token", hitbox.GetAccountInfoAsync(code.Item1).Result.Result);
                Assert.Null(hitbox.GetAuthCodeAsync(new StreamingLoginParameter { UserName = "streamer", Password = "wrong" }).Result.Result.Item1);
            }
        }

        [Fact]
        public void TwitchLogin_TakesTheCodeOutOfTheRedirect()
        {
            var code = Wrapper("TwitchWrapper").GetAuthCodeAsync(new StreamingLoginParameter { Url = "http://www.vendor.example/?code=abc&scope=x&state=y" }).Result.Result;
            Assert.Equal(Tuple.Create("abc", true), code);
        }

        [Fact]
        public void YoutubeLogin_ExchangesTheDecodedCode()
        {
            using (LoginServer())
            {
                var youtube = Wrapper("YoutubeWrapper");
                var code = youtube.GetAuthCodeAsync(new StreamingLoginParameter { Url = "http://www.vendor.example/?code=4%2F0Aabc&scope=x" }).Result.Result;
                Assert.Equal(Tuple.Create("4/0Aabc", true), code);
                Assert.Equal("yt-token", ((YoutubeInfo)youtube.GetAccountInfoAsync(code.Item1).Result.Result).Token);
            }
        }
    }
}
