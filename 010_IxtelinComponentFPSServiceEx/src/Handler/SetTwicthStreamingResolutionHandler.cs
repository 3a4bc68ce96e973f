/*
 * Marked Obsolete but still exported, it deserializes a Resolution payload and passes it to
 * SetStreamingResolutionAsync.
 */
using Ixtelin.Evnelia.Model.FPS;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Obsolete]
    [Export(typeof(IHandler))]
    internal class SetTwicthStreamingResolutionHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetTwicthStreamingResolution";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // The deserialized value goes straight to the service, and success is reported once
            // the awaited call returns, whatever value the deserializer produced.
            Resolution resolution = JsonHelper.JsonDeserialize<Resolution>(json);
            await FPSService.Instance.SetStreamingResolutionAsync(resolution, true, true);
            return new HandleResult(true, null);
        }
    }
}
