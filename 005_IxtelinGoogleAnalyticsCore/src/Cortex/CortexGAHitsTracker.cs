using Ixtelin.GoogleAnalytics.Core;
using Ixtelin.GoogleAnalytics.Core.Parameters;
using Ixtelin.GoogleAnalytics.Core.PayloadData;
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace IxtelinCortex.GoogleAnalytics
{
    /// <summary>
    /// Sends the product's Google Analytics event hits (install, upgrade, uninstall, recording,
    /// streaming, screenshots) through <see cref="HitsTracker"/>.
    /// </summary>
    public class CortexGAHitsTracker
    {
        public static CortexGAHitsTracker Instance { get; } = new CortexGAHitsTracker();

        private readonly HitsTracker _tracker = new HitsTracker();
        private string _version;
        private int _timeoutSeconds = 5;

        private CortexGAHitsTracker()
        {
        }

        /// <param name="version">Current product version, sent as the label of the install hits</param>
        /// <param name="timeoutSeconds">How long a send waits for the collect endpoint</param>
        public void Initialize(string version, int timeoutSeconds)
        {
            _version = version;
            _timeoutSeconds = timeoutSeconds;
        }

        public Task<bool> SendInstallHitAsync() => SendEventAsync("Install", "Install", _version);

        public Task<bool> SendUpgradeHitAsync(string oldVersion) => SendEventAsync("Install", "Upgrade", oldVersion + " > " + _version);

        public Task<bool> SendUninstallHitAsync() => SendEventAsync("Install", "Uninstall", _version);

        public Task<bool> SendRecordStartHitAsync(string gameName) => SendEventAsync("Recording", "Start", gameName);

        public Task<bool> SendRecordEndHitAsync(string gameName, long seconds) => SendEventAsync("Recording", "End", gameName, seconds);

        public Task<bool> SendScreenshotTakenHitAsync(string gameName) => SendEventAsync("Screenshot", "Taken", gameName);

        public Task<bool> SendStreamStartHitAsync(string platform, string gameName) => SendEventAsync("Streaming", "Start " + platform, gameName);

        public Task<bool> SendStreamEndHitAsync(string platform, string gameName, long seconds) => SendEventAsync("Streaming", "End " + platform, gameName, seconds);

        private async Task<bool> SendEventAsync(string category, string action, string label, long? value = null)
        {
            var trackingId = ConfigurationManager.AppSettings["GATrackingId"] ?? "YOUR_GA_TRACKING_ID";
            var hit = new EventTrackingData(new GeneralParameters(trackingId), new UserParameters(ClientId()),
                new EventTrackingParameters(category, action) { Label = label, Value = value });
            var send = _tracker.SendHit(SendMethod.Post, hit);
            if (await Task.WhenAny(send, Task.Delay(TimeSpan.FromSeconds(_timeoutSeconds))) != send)
            {
                return false;
            }
            return send.Result.Success;
        }

        // one anonymous client id per machine and user
        private static string ClientId()
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "\\" + Environment.UserName))).ToString();
            }
        }
    }
}
