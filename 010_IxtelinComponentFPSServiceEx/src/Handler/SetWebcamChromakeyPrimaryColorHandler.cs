/*
 * Parses the payload as a PrimaryColor enum value and passes it to
 * SetWebcamChromakeyPrimaryColorAsync, returning null on every path.
 */
using Ixtelin.Evnelia.Model.FPS;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetWebcamChromakeyPrimaryColorHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetWebcamChromakeyPrimaryColor";
            }
        }
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            PrimaryColor color;
            // This Enum.TryParse overload is case-sensitive and also accepts numeric text, so a
            // number with no named member still parses and is forwarded; an unknown name returns
            // without a call.
            bool isEnum = Enum.TryParse<PrimaryColor>(json, out color);
            if (!isEnum) return null;
            await FPSService.Instance.SetWebcamChromakeyPrimaryColorAsync(color, true, true);
            return null;
        }
    }
}
