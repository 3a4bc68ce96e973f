/*
 * Handles SetResolution. The payload becomes a ResolutionParameter, and its Type chooses whether
 * the resolution goes to FPSService's recording setter or its streaming setter.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetResolutionHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SetResolution"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            HandleResult result = null;
            var parameter = JsonHelper.JsonDeserialize<ResolutionParameter>(json);
            // A null parameter ends the call early with a null result.
            if (parameter == null) return result;

            // Record and Stream each select their own setter; any other Type matches no case and
            // leaves both resolutions unchanged.
            switch (parameter.Type)
            {
                case ActionType.Record:
                    await FPSService.Instance.SetRecordingResolutionAsync(parameter.Resolution, true, true);
                    break;
                case ActionType.Stream:
                    await FPSService.Instance.SetStreamingResolutionAsync(parameter.Resolution, true, true);
                    break;
            }
            // result stays null on every path, so a caller cannot tell an applied resolution from
            // a skipped one.
            return result;
        }
    }
}
