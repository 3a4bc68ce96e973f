/*
 * Answers the GetStreamingPlatformLoginUrl command. The raw payload is parsed as a
 * StreamingPlatform name, the matching streaming wrapper supplies its login URL, and the URL and
 * platform are returned together.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Evnelia.Model.FPS;
using System;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class GetStreamingPlatformLoginUrlHandler : BaseHandler
    {
        public override string Command
        {
            get { return "GetStreamingPlatformLoginUrl"; }
        }

        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // Runs on the thread pool because the wrapper lookup and GetLoginUrl are synchronous
            // calls.
            return Task.Run(() =>
            {
                StreamingPlatform platform;
                // Enum.TryParse takes the raw payload, not a JSON object: "Youtube" parses, a
                // quoted or unknown name fails and yields false with no data, and a numeric string
                // such as "1" also parses, even to a value the enum does not define.
                bool isPlatform = Enum.TryParse<StreamingPlatform>(json, out platform);
                if (!isPlatform)
                    return new HandleResult(false, null);
                StreamingPlatformLoginUrl result = null;

                var wrapper = FPSService.Instance.GetStreamingWrapper(platform);                
                string url = wrapper.GetLoginUrl();
                result = new StreamingPlatformLoginUrl() { Url = url, StreamingPlatform = platform };

                return new HandleResult(true, result);
            });
        }
    }
}
