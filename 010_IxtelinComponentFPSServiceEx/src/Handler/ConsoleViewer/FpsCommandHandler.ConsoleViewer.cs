/*
 * Handles console-viewer commands. Each class is exported through MEF as an IHandler, names its
 * command through Command, and in DoExecuteAsync passes the JSON argument on to FPSConfigManager,
 * FPSService or XSplitGameCasterEx. SetConsoleViewerConfig replaces the ConsoleViewerConfig held
 * in FPSConfigManager.AllConfig, and GetConsoleViewerConfig returns it.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.ConsoleViewer;

namespace Ixtelin.Component.FPSServiceEx.Handler.ConsoleViewer
{
    [Export(typeof (IHandler))]
    class SetConsoleViewerConfig : BaseHandler
    {
        public override string Command
        {
            get { return "SetConsoleViewerConfig"; }
        }

        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run(() =>
            {
                // The deserialized object replaces the stored config as a whole rather than
                // updating its fields one by one.
                var config = JsonHelper.JsonDeserialize<ConsoleViewerConfig>(json);
                FPSConfigManager.AllConfig.ConsoleViewerConfig = config;
                HandleResult result = null;
                // A null result is returned, so nothing is reported back to the caller.
                return result;
            });
        }
    }

    [Export(typeof (IHandler))]
    class CloseConsoleViewer : BaseHandler
    {
        public override string Command
        {
            get { return "CloseConsoleViewer"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.CloseConsoleViewerAsync(false);
            return null;
        }
    }

    [Export(typeof (IHandler))]
    class GetCaptureDeviceResolution : BaseHandler
    {
        public override string Command
        {
            get { return "GetCaptureDeviceResolution"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var size = await XSplitGameCasterEx.Instance.GetCaptureDeviceResolution();
            // The resolution is returned as the payload of a successful result.
            return new HandleResult(true, size);
        }
    }

    [Export(typeof (IHandler))]
    class GetConsoleViewerConfig : BaseHandler
    {
        public override string Command
        {
            get { return "GetConsoleViewerConfig"; }
        }

        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // Returns the stored config object itself, which a later SetConsoleViewerConfig
            // replaces.
            return Task.Run(() => { return new HandleResult(true, FPSConfigManager.AllConfig.ConsoleViewerConfig); });
        }
    }


    [Export(typeof (IHandler))]
    class SendAudioToStreamOnly : BaseHandler
    {
        public override string Command
        {
            get { return "SendAudioToStreamOnly"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            bool isEnable = false;
            // bool.TryParse accepts "true" or "false" in any letter case. Any other text returns
            // null without changing the setting.
            bool isBool = bool.TryParse(json, out isEnable);
            if (!isBool)
                return null;
            await FPSService.Instance.SendAudioToStreamOnlyAsync(isEnable);

            return null;
        }
    }
}
