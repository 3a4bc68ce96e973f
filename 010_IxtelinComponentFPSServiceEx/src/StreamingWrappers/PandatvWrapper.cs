using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    [Export(typeof(IStreamingWrapper))]
    class PandatvWrapper : CustomRTMPWrapper, IStreamingWrapper
    {
        public new Evnelia.Model.FPS.StreamingPlatform Platform { get { return Evnelia.Model.FPS.StreamingPlatform.Pandatv; } }

        public new async System.Threading.Tasks.Task<NetworkResult<string>> SetAccountInfoAsync(object info)
        {
            var r = await base.SetAccountInfoAsync(info);
            if (r.Result == "Custom")
                r.Result = "Pandatv";
            return r;
        }

    }
}
