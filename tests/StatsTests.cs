using System;
using System.Linq;
using Ixtelin.GoogleAnalytics.Core;
using Ixtelin.GoogleAnalytics.Core.Parameters;
using Ixtelin.GoogleAnalytics.Core.PayloadData;
using Microsoft.Win32;
using Stubs;
using Xunit;

namespace Tests
{
    public class InstallStatsTests
    {
        // tests/App.config points the stats server and the GA endpoints at this address
        const string Server = "http://localhost:18085/";

        static string[] Run(string action, string reportStatus = "0")
        {
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).CreateSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex"))
            {
                key.SetValue("ReportStatus", reportStatus);
                key.SetValue("ActionType", action);
                key.SetValue("UUID", "ABC-1");
                key.SetValue("OldVersion", "1.0");
                key.SetValue("CurrentVersion", "2.0");
            }
            using (var server = new StatsServer(Server))
            {
                TestEnv.RunMain("CortexInstallStats");
                return server.Received.ToArray();
            }
        }

        [Fact]
        public void Install_SendsStatsRequestAndInstallHit()
        {
            var received = Run(" Install ");

            Assert.StartsWith("stats /installstat?action=install&oldversion=1.0&version=2.0&uuid=abc-1 auth=", received[0]);
            Assert.Matches("auth=[0-9a-f]{64}$", received[0]);
            Assert.Equal(2, received.Length);
            Assert.Contains("t=event", received[1]);
            Assert.Contains("ea=Install", received[1]);
            Assert.Contains("tid=UA-1-1", received[1]);
            Assert.Equal("1", RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey(@"SOFTWARE\Ixtelin\IxtelinCortex").GetValue("ReportStatus").ToString());
        }

        [Fact]
        public void Upgrade_SendsStatsRequestAndUpgradeHit()
        {
            var received = Run("upgrade");

            Assert.StartsWith("stats /installstat?action=upgrade&oldversion=1.0&version=2.0&uuid=abc-1", received[0]);
            Assert.Contains("ea=Upgrade", received[1]);
            Assert.Contains("el=" + Uri.EscapeDataString("1.0 > 2.0"), received[1]);
        }

        [Fact]
        public void AlreadyReported_SendsNothing()
        {
            Assert.Empty(Run("install", "1"));
        }
    }

    public class GoogleAnalyticsCoreTests
    {
        static EventTrackingData EventHit() =>
            new EventTrackingData(new GeneralParameters("UA-1-1"), new UserParameters("c1"),
                new EventTrackingParameters("Recording", "End") { Label = "My Game", Value = 42 });

        [Fact]
        public void EventHitPayload_HoldsCategoryActionLabelValue()
        {
            Assert.Equal("v=1&tid=UA-1-1&t=event&cid=c1&ec=Recording&ea=End&el=My%20Game&ev=42", EventHit().PlainData);
        }

        [Fact]
        public void Validator_RejectsHitMissingRequiredParameter()
        {
            var hit = EventHit();
            using (new StatsServer("http://localhost:18085/"))
            {
                Assert.Contains("\"valid\":true", HitTrackingValidator.SendHit(SendMethod.Get, hit).Result);
                hit.GeneralParameters.TrackingId = null;
                var answer = HitTrackingValidator.SendHit(SendMethod.Post, hit).Result;
                Assert.Contains("\"valid\":false", answer);
                Assert.Contains("\"parameter\":\"tid\"", answer);
            }
        }
    }
}
