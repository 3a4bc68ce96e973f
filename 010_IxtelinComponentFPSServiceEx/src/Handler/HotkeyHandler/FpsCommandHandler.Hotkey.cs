/*
 * Handles hotkey commands. Each class is exported through MEF as an IHandler and names a
 * KeyPressed_ command, and most of them pass the matching ShortcutKeyType to
 * FPSService.NotifyKeyPressed. Every handler ignores pid and json and returns null. Three handlers
 * depend on CommonConfig.IsPressToTalk in FPSConfigManager.AllConfig: OpenCloseMic acts only when
 * it is off, while StartTalk and StopTalk act only when it is on and also switch the microphone
 * through SetRecordingMicSoundAsync. The Twitch commercial hotkey first starts a commercial when
 * the selected streaming account is on Twitch.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Component.FPSServiceEx.StreamingWrappers;
using Ixtelin.Evnelia.Model.FPS;

namespace Ixtelin.Component.FPSServiceEx.Handler.HotkeyHandler
{
    [Export(typeof (IHandler))]
    class KeyPressed_CaptureImageHandler : BaseHandler
    {
        public override string Command
        {
            get { return "KeyPressed_CaptureImage"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // Returns null after the notification completes, so no result is reported.
            await FPSService.Instance.NotifyKeyPressed(ShortcutKeyType.CaptureImage);
            return null;
        }
    }

    [Export(typeof(IHandler))]
    class KeyPressed_ShowHideBRBHandler : BaseHandler
    {
        public override string Command
        {
            get { return "KeyPressed_ShowHideBRB"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.NotifyKeyPressed(ShortcutKeyType.ShowHideBRB);
            return null;
        }
    }

    [Export(typeof (IHandler))]
    class KeyPressed_OpenCloseMicHandler : BaseHandler
    {
        public override string Command
        {
            get { return "KeyPressed_OpenCloseMic"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // In press-to-talk mode this toggle key is ignored, and the mic is handled by the
            // StartTalk and StopTalk keys instead.
            if (FPSConfigManager.AllConfig.CommonConfig.IsPressToTalk)
            {
                // Debug.WriteLine output appears only in builds that define DEBUG.
                Debug.WriteLine("KeyPressed_OpenCloseMic Ignore");
                return null;
            }
            await FPSService.Instance.NotifyKeyPressed(ShortcutKeyType.OpenCloseMic);
            return null;
        }
    }

    [Export(typeof (IHandler))]
    class KeyPressed_OpenCloseSystemAudioHandler : BaseHandler
    {
        public override string Command
        {
            get { return "KeyPressed_OpenCloseSystemAudio"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.NotifyKeyPressed(ShortcutKeyType.OpenCloseSystemAudio);
            return null;
        }
    }

    [Export(typeof (IHandler))]
    class ShowHideAnnotationHandler : BaseHandler
    {
        public override string Command
        {
            get { return "KeyPressed_ShowHideAnnotation"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.NotifyKeyPressed(ShortcutKeyType.ShowHideAnnotation);
            return null;
        }
    }

    [Export(typeof (IHandler))]
    class ShowHideFpsHandler : BaseHandler
    {
        public override string Command
        {
            get { return "KeyPressed_ShowHideFps"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.NotifyKeyPressed(ShortcutKeyType.ShowHideFps);
            return null;
        }
    }

    [Export(typeof (IHandler))]
    class ShowHideOverlayHandler : BaseHandler
    {
        public override string Command
        {
            get { return "KeyPressed_ShowHideOverlay"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.NotifyKeyPressed(ShortcutKeyType.ShowHideOverlay);
            return null;
        }
    }

    [Export(typeof (IHandler))]
    class ShowHideTwitchChatHandler : BaseHandler
    {
        public override string Command
        {
            get { return "KeyPressed_ShowHideTwitchChat"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.NotifyKeyPressed(ShortcutKeyType.ShowHideTwitchChat);
            return null;
        }
    }

    [Export(typeof (IHandler))]
    class ShowHideTwitchCommercialHandler : BaseHandler
    {
        public override string Command
        {
            get { return "KeyPressed_ShowHideTwitchCommercial"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var selectedAccount = FPSConfigManager.GetSelectedStreamingAccount();
            // A commercial is started only for a selected Twitch account. For any other platform,
            // or when no account is selected, only the key notification is sent.
            if (selectedAccount != null && selectedAccount.Platform == StreamingPlatform.Twitch)
            {
                // The result of GetStreamingWrapper is cast with as, so a wrapper of another type
                // yields null here.
                var wrapper = FPSService.Instance.GetStreamingWrapper(StreamingPlatform.Twitch) as TwitchWrapper;
                // Without a TwitchWrapper the handler returns before notifying, so the key press
                // is dropped.
                if (wrapper == null)
                    return null;
                // StartCommercial is not awaited, and the key notification follows it.
                wrapper.StartCommercial();
            }
            await FPSService.Instance.NotifyKeyPressed(ShortcutKeyType.ShowHideTwitchCommercial);
            return null;
        }
    }

    [Export(typeof (IHandler))]
    class ShowHideWebcamHandler : BaseHandler
    {
        public override string Command
        {
            get { return "KeyPressed_ShowHideWebcam"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.NotifyKeyPressed(ShortcutKeyType.ShowHideWebcam);
            return null;
        }
    }

    [Export(typeof (IHandler))]
    class StartStopStreamingHandler : BaseHandler
    {
        public override string Command
        {
            get { return "KeyPressed_StartStopStreaming"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.NotifyKeyPressed(ShortcutKeyType.StartStopStreaming);
            return null;
        }
    }

    [Export(typeof (IHandler))]
    class StartStopVideoCaptureHandler : BaseHandler
    {
        public override string Command
        {
            get { return "KeyPressed_StartStopVideoCapture"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.NotifyKeyPressed(ShortcutKeyType.StartStopVideoCapture);
            return null;
        }
    }

    [Export(typeof (IHandler))]
    class StartTalkHandler : BaseHandler
    {
        public override string Command
        {
            get { return "KeyPressed_StartTalk"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // The talk keys act only in press-to-talk mode. Otherwise they are logged and ignored,
            // which is the opposite of the mic-toggle check.
            if (!FPSConfigManager.AllConfig.CommonConfig.IsPressToTalk)
            {
                Debug.WriteLine("KeyPressed_StartTalk Ignore");
                return null;
            }
            // The key is announced first and then the microphone is switched. StartTalk and
            // StopTalk differ only in the first argument to SetRecordingMicSoundAsync.
            await FPSService.Instance.NotifyKeyPressed(ShortcutKeyType.StartTalk);
            await FPSService.Instance.SetRecordingMicSoundAsync(true, true, true, false);
            return null;
        }
    }

    [Export(typeof (IHandler))]
    class StopTalkHandler : BaseHandler
    {
        public override string Command
        {
            get { return "KeyPressed_StopTalk"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            if (!FPSConfigManager.AllConfig.CommonConfig.IsPressToTalk)
            {
                Debug.WriteLine("KeyPressed_StopTalk Ignore");
                return null;
            }
            // Unlike StartTalk, no key notification is sent. Only the mic call runs, with its
            // first argument false and the other arguments the same as in StartTalk.
            await FPSService.Instance.SetRecordingMicSoundAsync(false, true, true, false);
            return null;
        }
    }
}
