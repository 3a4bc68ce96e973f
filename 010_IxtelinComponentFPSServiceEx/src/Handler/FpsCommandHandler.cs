/*
 * Handles recording, streaming, screenshot and config-request commands, each sent with a process
 * id and a JSON string. Each class is exported through MEF as an IHandler, names its command
 * through Command and runs in DoExecuteAsync, except StartRecordHandler, which overrides
 * ExecuteAsync to add a busy guard. Work is passed to the FPSService and XSplitGameCasterEx
 * singletons and to FPSConfigManager. The pid is used only to find the game window for recording
 * and streaming and to show or hide the BRB. Results are a HandleResult with a success flag and an
 * optional payload, or null.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Handler.HotkeyHandler;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Component.FPSServiceEx.StreamingWrappers;
using Ixtelin.Evnelia.Model.FPS;
using ConsoleViewerConfig = Ixtelin.Component.FPSServiceEx.Models.ConsoleViewer.ConsoleViewerConfig;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    #region Shortcut Key Handle

    [Export(typeof (IHandler))]
    class ShowHideBRBHandle : BaseHandler
    {
        public override string Command
        {
            get { return "ShowHideBRB"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            HandleResult result = null;

            // The input must parse as a bool. Otherwise a failed result is returned and neither
            // BRB call runs.
            bool isShow;
            bool isBool = bool.TryParse(json, out isShow);
            if (!isBool)
            {
                return new HandleResult(false);
            }
            // The BRB is applied first and then shown or hidden for the calling pid. On success
            // the handler returns null, because result is never assigned.
            await FPSService.Instance.ApplyBRBAsync(isShow);
            FPSService.Instance.ShowHideBRB(pid, isShow);

            return result;
        }

    }

    [Export(typeof(IHandler))]
    class StartRecordHandler : BaseHandler
    {
        public override string Command
        {
            get { return "StartRecord"; }
        }

        public override async Task<HandleResult> ExecuteAsync(int pid, string json)
        {
            // IsBusy rejects a second StartRecord while one is still awaiting. It is cleared both
            // on the missing-window path and after StartRecordingAsync returns.
            if (IsBusy) return new HandleResult(false);
            IsBusy = true;
            var xsplitGame = await XSplitGameCasterEx.Instance.GetXsplitGame(pid);
            // A game counts only if it has a non-empty wndname.
            if (xsplitGame == null || string.IsNullOrEmpty(xsplitGame.wndname))
            {
                IsBusy = false;
                return new HandleResult(false);
            }

            var result = await FPSService.Instance.StartRecordingAsync(xsplitGame);
            IsBusy = false;
            // Success means StartRecordingResult.Noerror. The raw result is returned as the
            // payload either way, so callers can see which error occurred.
            return new HandleResult(result == StartRecordingResult.Noerror, result);
        }
    }

    [Export(typeof (IHandler))]
    public class StopRecordHandler : BaseHandler
    {
        public override string Command
        {
            get { return "StopRecord"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.StopRecordingAsync();

            // Success is always reported, and the payload is the recording state read after the
            // stop completes.
            return new HandleResult(true, XSplitGameCasterEx.Instance.IsRecording);
        }
    }

    [Export(typeof (IHandler))]
    class RequestCaptureConfigHandler : BaseHandler
    {
        public override string Command
        {
            get { return "RequestCaptureConfig"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSConfigManager.SendCaptureConfigAsync();

            // The capture config is sent through FPSConfigManager, and the result itself carries
            // no payload.
            return new HandleResult(true, null);
        }


    }

    [Export(typeof (IHandler))]
    class RequestShortcutKeyConfigHandler : BaseHandler
    {
        public override string Command
        {
            get { return "RequestShortcutKeyConfig"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSConfigManager.SendShortcutKeyConfigAsync();

            // Unlike the other Request handlers, this one both sends the shortcut config and
            // returns it as the payload.
            return new HandleResult(true, FPSConfigManager.AllConfig.ShortcutKeyConfig);
        }
    }

    [Export(typeof (IHandler))]
    class RequestWebcamConfigHandler : BaseHandler
    {
        public override string Command
        {
            get { return "RequestWebcamConfig"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // The webcams are listed first because SendWebcamConfigAsync takes them as its
            // argument.
            var webcams = await FPSService.Instance.GetWebcamsAsync();
            await FPSConfigManager.SendWebcamConfigAsync(webcams);

            return new HandleResult(true, null);
        }
    }

    [Export(typeof (IHandler))]
    class RequestScreenshotConfigHandler : BaseHandler
    {
        public override string Command
        {
            get { return "RequestScreenshotConfig"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSConfigManager.SendScreenshotConfigAsync();
            return new HandleResult(true, null);
        }
    }

    [Export(typeof (IHandler))]
    class RequestStreamConfigHandler : BaseHandler
    {
        public override string Command
        {
            get { return "RequestStreamConfig"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSConfigManager.SendStreamingConfigAsync();
            // Returns null rather than a success result.
            return null;
        }
    }

    [Export(typeof (IHandler))]
    class RequestVideoCaptureConfigHandler : BaseHandler
    {
        public override string Command
        {
            get { return "RequestVideoCaptureConfig"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSConfigManager.SendVideoCaptureConfigAsync();
            return new HandleResult(true, null);
        }
    }

    [Export(typeof (IHandler))]
    class SetRecordAudioHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SetRecordAudio"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var isRecord = false;
            // Only a case-insensitive "true" enables recording. Null, empty or any other text,
            // such as "1" or " true", disables it instead of failing.
            if (!string.IsNullOrEmpty(json))
                isRecord = bool.TrueString.ToLower() == json.ToLower();
            await FPSService.Instance.SetRecordingSystemAudioAsync(isRecord);
            return new HandleResult(true, null);
        }
    }

    [Export(typeof (IHandler))]
    class SetRecordGameOnlyHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SetRecordGameOnly"; }
        }

        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run(() =>
            {
                // Parsing works as in SetRecordAudio. SetCaptureOnlyGame is called synchronously
                // inside Task.Run.
                var isRecord = false;
                if (!string.IsNullOrEmpty(json))
                    isRecord = bool.TrueString.ToLower() == json.ToLower();
                FPSService.Instance.SetCaptureOnlyGame(isRecord);
                return new HandleResult(true, null);
            });
        }
    }

    [Export(typeof (IHandler))]
    class SetScreenshotModeHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SetScreenshotMode"; }
        }

        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run(() =>
            {
                ScreenshotMode mode = ScreenshotMode.FullScreen;
                // Enum.TryParse also accepts numeric text, so a number that is not a named member
                // can still parse.
                bool isTryParse = Enum.TryParse(json, out mode);
                if (!isTryParse)
                {
                    // On a parse failure the mode is still reset to FullScreen before the failure
                    // is reported.
                    FPSService.Instance.SetScreenshotMode(ScreenshotMode.FullScreen);
                    return new HandleResult(false);
                }
                // Only two modes reach FPSService. FullScreen stays as it is, and any other parsed
                // value, including an unnamed number such as "7", becomes MostPopularType.
                FPSService.Instance.SetScreenshotMode(mode == ScreenshotMode.FullScreen
                    ? ScreenshotMode.FullScreen
                    : ScreenshotMode.MostPopularType);
                return new HandleResult(true);
            });
        }
    }

    [Export(typeof (IHandler))]
    class StartStreamingHandler : BaseHandler
    {
        public override string Command
        {
            get { return "StartStreaming"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var xsplitGame = await XSplitGameCasterEx.Instance.GetXsplitGame(pid);
            // Without a game window the handler fails with GenericError before it reads the JSON.
            if (xsplitGame == null || string.IsNullOrEmpty(xsplitGame.wndname))
                return new HandleResult(false, StartStreamingResult.GenericError);

            object parameter = null;
            try
            {
                // An empty json means there is no broadcast parameter. Malformed JSON fails with
                // GenericError, and streaming is not started.
                if (!string.IsNullOrEmpty(json))
                    parameter = JsonHelper.JsonDeserialize<YoutubeBroadcastEvent>(json);
            }
            catch (Exception)
            {
                return new HandleResult(false, StartStreamingResult.GenericError);
            }

            var startResult = await FPSService.Instance.StartStreamingAsync(xsplitGame, parameter);
            // NoRecording still counts as success. Every other result except Noerror is a failure,
            // but it is still returned in the payload.
            var isOk = startResult == StartStreamingResult.Noerror || startResult == StartStreamingResult.NoRecording;
            string link = null;
            var currentAccount = FPSService.Instance.CurrentStreamingAccount;
            if (currentAccount != null)
                link = currentAccount.ShareLink;
            var inGameResult = new StartStreamingResultObj();
            // A blank or whitespace share link becomes null, so LiveLink is either null or
            // non-blank text.
            if (string.IsNullOrWhiteSpace(link))
                link = null;
            inGameResult.LiveLink = link;
            inGameResult.Result = startResult;
            // The parsed broadcast parameter, or null, is sent back along with the result code and
            // link.
            inGameResult.Parameter = parameter;
            return new HandleResult(isOk, inGameResult);
        }
    }

    [Export(typeof (IHandler))]
    class StopStreamingHandler : BaseHandler
    {
        public override string Command
        {
            get { return "StopStreaming"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var isOk = await FPSService.Instance.StopStreamingAsync();
            // The boolean from StopStreamingAsync is mapped onto the StartStreamingResult values
            // Noerror or GenericError.
            return new HandleResult(isOk, isOk ? StartStreamingResult.Noerror : StartStreamingResult.GenericError);
        }
    }


    #endregion
}
