/*
 * Handles the GetAudioDeviceStatus command by asking the FPS service to request microphone and
 * speaker status; the handler itself sends no payload back.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class GetAudioDeviceStatusHandler : BaseHandler
    {
        public override string Command
        {
            get { return "GetAudioDeviceStatus"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.RequestMicrophoneSpeakerStatus();
            // Returns null once the request has been issued, so this call gives the caller no
            // success flag and no data.
            return null;
        }
    }
}
