/*
 * Checks whether the stored token for a sharing platform is still valid. When it is not, the
 * handler also returns that platform's login URL. The payload is the platform name as plain text,
 * not a JSON object. Text that does not parse gives null instead of a result.
 */
using Ixtelin.Component.FPSServiceEx.Handler;
using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Component.FPSServiceEx.Native;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class CheckSharePlatformTokenHandler : BaseHandler
    {
        public override string Command { get { return "CheckSharePlatformToken"; } }
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            SharePlatform platform;
            // Enum.TryParse also accepts numeric text, so for example "1" maps to the member with
            // value 1 even if that value is not defined.
            var isEnum = Enum.TryParse<SharePlatform>(json, out platform);
            if (!isEnum) return null;
            var isOk = await FPSService.Instance.CheckSharePlatformTokenAsync(platform);
            if (!isOk)
            {
                // When the token is invalid, the result is marked failed but carries a
                // ShareLoginUrl so that the caller can start a login. A null URL becomes an empty
                // string.
                var url = await FPSService.Instance.GetSharePlatformLoginUrlAsync(platform);
                ShareLoginUrl result = new ShareLoginUrl()
                {
                    Platform = platform,
                    Url = url == null ? "" : url.ToString()
                };
                return new HandleResult(isOk, result);
            }
            return new HandleResult(isOk, null);
        }
    }
}
