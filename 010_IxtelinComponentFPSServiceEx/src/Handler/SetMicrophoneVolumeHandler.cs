/*
 * Parses an integer payload and passes it as the microphone volume to SetMicrophoneVolumeAsync.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetMicrophoneVolumeHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetMicrophoneVolume";
            }
        }
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // int.TryParse rejects "50.5" or an empty payload, which gives a failed result; "50"
            // is applied as 50, after which the method returns null.
            if (!int.TryParse(json, out int volume)) return new HandleResult(false, null);
            await FPSService.Instance.SetMicrophoneVolumeAsync(volume, false, true);
            return null;
        }
    }
}
