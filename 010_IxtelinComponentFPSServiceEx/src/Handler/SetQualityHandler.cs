/*
 * Handles SetQuality. The payload is deserialized into a QualityParameter, and its Type chooses
 * whether the quality goes to FPSService's recording setter or its streaming setter.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetQualityHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SetQuality"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            HandleResult result = null;
            var parameter = JsonHelper.JsonDeserialize<QualityParameter>(json);
            // If deserialization yields null, the call ends at once with a null result.
            if (parameter == null) return result;

            // Only Record and Stream are matched; any other Type falls through the switch and
            // changes nothing.
            switch (parameter.Type)
            {
                case ActionType.Record:
                    await FPSService.Instance.SetRecordingQualityAsync(parameter.Quality, true, true);
                    break;
                case ActionType.Stream:
                    await FPSService.Instance.SetStreamingQualityAsync(parameter.Quality, true, true);
                    break;
            }
            // result is never assigned, so every path returns null, including a completed quality
            // change.
            return result;
        }
    }
}
