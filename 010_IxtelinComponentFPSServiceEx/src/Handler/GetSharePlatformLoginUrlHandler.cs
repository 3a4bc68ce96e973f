/*
 * Returns the login URL for a sharing platform named in plain text. Text that does not parse to
 * SharePlatform gives null.
 */
using Ixtelin.Component.FPSServiceEx.Handler;
using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.Evnelia.Model.FPS;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class GetSharePlatformLoginUrlHandler : BaseHandler
    {
        public override string Command { get { return "GetSharePlatformLoginUrl"; } }
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            SharePlatform platform;
            var isEnum = Enum.TryParse<SharePlatform>(json, out platform);
            if (!isEnum) return null;
            var result = await FPSService.Instance.GetSharePlatformLoginUrlAsync(platform);
            // The URL object is turned into a string for the payload.
            string urlStr = result.ToString();
            return new HandleResult(true, urlStr);
        }
    }
}
