/*
 * Parses an integer payload and passes it as the chroma threshold to SetWebcamChromaThreshold,
 * overriding ExecuteAsync directly rather than DoExecuteAsync.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetWebcamChromaThresholdHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetWebcamChromaThreshold";
            }
        }

        public override async Task<HandleResult> ExecuteAsync(int pid, string json)
        {
            int chromaThreshold;
            bool isOk = int.TryParse(json, out chromaThreshold);
            // A failed parse and a completed call both return null, so the caller gets no result
            // object either way.
            if (!isOk) return null;
            await FPSService.Instance.SetWebcamChromaThreshold(chromaThreshold, true, true);
            return null;
        }
    }
}
