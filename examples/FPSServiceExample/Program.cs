// Example: does the desktop app's part for the FPS service component. It hands the component small
// host services (a console logger, media without shares, a free activation, statistics and system
// events that only print), calls InitModule with the user config file given as argument, and
// prints what the component set up: the command handlers and streaming wrappers MEF found, the
// overlay's hook state and hotkeys, and the config it loaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FPSManagerNative;
using Ixtelin.Component.FPSServiceEx;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Model.FPS;

namespace FPSServiceExample
{
    class Host : ICortexLogger, IGamecastMedias, IActivationInfoService, IGameCasterDetectModule, ISystemManager
    {
        public void PrintLog(string log, Exception exception, bool isDebug) => Console.WriteLine("  log: " + log);

        public string ConfigDirectory => Path.GetTempPath();
        public event EventHandler<ShareFileInfoBase> OnShareProcessChaged;
        public event EventHandler<ShareFileInfoBase> OnShareProcessComplete;
        public IEnumerable<ShareFileInfoBase> GetRecordingFiles(string gameName, MediaTypes type) => new ShareFileInfoBase[0];
        public void SetStreamAndRecordInfoTipStatus(bool isShow) => Console.WriteLine("  host: info tip " + isShow);
        public bool GetIfFirstTimeStream() => false;
        public Task<bool> IsFacebookTokenTimeout() => Task.FromResult(false);
        public Task<bool> IsYoutubeTokenTimeout() => Task.FromResult(false);
        public Task<bool> IsTwitterTokenTimeout() => Task.FromResult(false);
        public Uri GetFacebookLoginUri() => null;
        public Uri GetYoutubeLoginUri() => null;
        public Task<Uri> GetTwitterLoginUri() => Task.FromResult<Uri>(null);
        public AuthResults SetFacebookToken(Uri url) => AuthResults.Failed;
        public AuthResults SetYoutubeToken(Uri url, string title) => AuthResults.Failed;
        public Task<AuthResults> SetTwitterToken(Uri url) => Task.FromResult(AuthResults.Failed);
        public Task<bool?> ShareTextToFaceBox(string text) => Task.FromResult<bool?>(false);
        public bool ShareMediaToFaceBook(string fileName, string fullPath, string title, string description, ShareCommandType type) => false;
        public bool ShareMediaToYouTube(string fileName, string fullPath, string title, string description) => false;
        public Task<bool> ShareTextToTwitter(string text) => Task.FromResult(false);
        public void ShowReactiveInfo() => Console.WriteLine("  host: reactivate dialog");
        public void ShowUpgradToPro() => Console.WriteLine("  host: upgrade dialog");

        public event EventHandler OnProStatusChanged;
        public event EventHandler OnProFunctionOcuppy;
        public ActivationData GetActivationInfo() => new ActivationData { IsPro = false };
        public void OcuppyProFuncion() => Console.WriteLine("  host: pro function occupied");
        public void ReleaseProFunction() => Console.WriteLine("  host: pro function released");

        public void StartStreaming(string gameName, StreamingPlatform platform, string videoDeviceName, bool isUseStargazer) { }
        public void StopStreaming(string gameName) { }
        public void StartRecording(string gameName, string videoDeviceName) { }
        public void StopRecording(string gameName) { }
        public void CaptureImage(string gameName) { }

        public event EventHandler<DeviceEvent> DeviceEventChanged;
        public event EventHandler DefaultSpeakerDeviceChanged;
    }

    static class Program
    {
        static void Main(string[] args)
        {
            var host = new Host();
            var service = FPSService.Instance;
            service.InitInterface(host, host, host, host, host);
            var config = args.Length > 0 ? File.ReadAllText(args[0]) : null;
            // the host stores the whole config whenever the component saves it, for the next InitModule
            FPSConfigManager.InGameSaveConfig += (s, json) => { if (args.Length > 0) File.WriteAllText(args[0], json); Console.WriteLine("  host: config saved"); };
            service.InitModule(config).Wait();

            Console.WriteLine("game caster enabled: " + FPSConfigManager.AllConfig.CommonConfig.IsEnableGamecast);
            // What MEF found (composed when the game caster is enabled): the component keeps them in private fields.
            var fields = typeof(FPSService).GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
            var handlers = ((IEnumerable)fields.First(f => f.Name == "handlers").GetValue(service))?.Cast<object>().ToList();
            Console.WriteLine("handlers: " + (handlers == null ? "none composed" : handlers.Count + ": " + string.Join(" ", handlers.Select(h => h.GetType().GetProperty("Command").GetValue(h)).OrderBy(c => c))));
            var wrappers = ((IEnumerable)fields.First(f => f.Name == "streamingWrappers").GetValue(service))?.Cast<object>().ToList();
            Console.WriteLine("streaming wrappers: " + (wrappers == null ? "none composed" : wrappers.Count + ": " + string.Join(" ", wrappers.Select(w => w.GetType().Name))));
            Console.WriteLine("overlay: hooked " + FPSManager.Hooked + ", game caster " + FPSManager.GameCasterEnabled);
            foreach (var hotkey in FPSManager.Hotkeys.OrderBy(h => h.Key))
                Console.WriteLine("  hotkey " + hotkey.Key + " = " + hotkey.Value);
            Console.WriteLine("config: " + FPSConfigManager.GetAllConfig());
            service.CleanupAsync().Wait();
        }
    }
}
