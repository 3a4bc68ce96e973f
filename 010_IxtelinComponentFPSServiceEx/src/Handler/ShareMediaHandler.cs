/*
 * Handles ShareMedia by deserializing a ShareMediaItem, sharing it through FPSService, and turning
 * the returned pair into a result.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class ShareMediaHandler : BaseHandler
    {
        public override string Command
        {
            get { return "ShareMedia"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var item = JsonHelper.JsonDeserialize<ShareMediaItem>(json);
            if (item == null)
                return null;

            var result = await FPSService.Instance.ShareMediaAsync(item);
            // When Item2 is present, its ToString text becomes a ShareLoginUrl tagged with the
            // item's platform; when Item2 is null, no URL is returned.
            ShareLoginUrl url = result.Item2 != null ? new ShareLoginUrl()
            {
                Url = result.Item2.ToString(),
                Platform = item.Platform
            } : null;
            // Item1 becomes the success flag whether or not a URL came back.
            return new HandleResult(result.Item1, url);
        }
    }
}
