using System;
using System.Diagnostics;
using System.IO;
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

            var fallback = InitModule("{not json");
            Assert.Contains(@"""IsShowFPS"":true", fallback);
            Assert.Contains(@"""ScreenshotHotkey"":""67,1,0,1""", fallback);
        }
    }
}
