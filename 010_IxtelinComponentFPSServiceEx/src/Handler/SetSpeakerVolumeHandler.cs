/*
 * Parses an integer payload and passes it as the speaker volume to SetSpeakerVolumeAsync.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetSpeakerVolumeHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetSpeakerVolume";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            int volume;
            bool isInt = int.TryParse(json, out volume);
            // A payload that is not an integer returns null without calling the service, the same
            // value returned after a successful call.
            if (!isInt) return null;

            await FPSService.Instance.SetSpeakerVolumeAsync(volume, true, true);
            return null;
        }
    }
}
