/*
 * Sets the recording or streaming frame rate from an FPSParameter read from the JSON, with the
 * target chosen by Type. Every path returns null.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetFPSHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SetFPS"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            HandleResult result = null;
            var parameter = JsonHelper.JsonDeserialize<FPSParameter>(json);
            if (parameter == null) return result;
            // For example, Type Stream with FPS 60 awaits SetStreamingFPSAsync(60, true, true).
            // Record goes to the recording setter instead, and any other type changes nothing.
            switch (parameter.Type)
            {
                case ActionType.Record:
                    await FPSService.Instance.SetRecordingFPSAsync(parameter.FPS, true, true);
                    break;
                case ActionType.Stream:
                    await FPSService.Instance.SetStreamingFPSAsync(parameter.FPS, true, true);
                    break;
            }
            return result;

        }
    }
}
