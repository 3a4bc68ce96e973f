/*
 * Turns the payload into a boolean and passes it to SetRecordingMicSoundAsync, overriding
 * ExecuteAsync directly rather than DoExecuteAsync as most sibling handlers do.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetRecordingMicSoundHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetRecordingMicSound";
            }
        }
        public async override Task<HandleResult> ExecuteAsync(int pid, string json)
        {
            bool isRecord = false;
            if (!string.IsNullOrEmpty(json))
                isRecord = bool.TrueString.ToLower() == json.ToLower();
            await FPSService.Instance.SetRecordingMicSoundAsync(isRecord, false, true, true);
            return null;
        }
    }
}
