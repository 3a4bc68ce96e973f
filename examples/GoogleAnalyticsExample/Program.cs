// Example: sends a page hit by GET and two event hits in one POST through HitsTracker to the
// collect URL of App.config, then validates one of them at the debug URL.
using System;
using Ixtelin.GoogleAnalytics.Core;
using Ixtelin.GoogleAnalytics.Core.Parameters;
using Ixtelin.GoogleAnalytics.Core.PayloadData;

namespace GoogleAnalyticsExample
{
    static class Program
    {
        static void Main(string[] args)
        {
            var general = new GeneralParameters(args.Length > 0 ? args[0] : "UA-1-1");
            var user = new UserParameters("example-client");
            var tracker = new HitsTracker();

            var page = new PageTrackingData(general, user, new ContentInformationParameters { DocumentPath = "/overlay", DocumentTitle = "Overlay" });
            var sent = tracker.SendHit(SendMethod.Get, page).Result;
            Console.WriteLine($"GET {tracker.RequestUrl}: {sent.Success} {sent.PayloadData}");

            var batch = new PayloadDataBase[]
            {
                new EventTrackingData(general, user, new EventTrackingParameters("Streaming", "Start") { Label = "Twitch" }),
                new EventTrackingData(general, user, new EventTrackingParameters("Streaming", "End") { Label = "Twitch", Value = 42 }),
            };
            sent = tracker.SendMultiHits(SendMethod.Post, batch).Result;
            Console.WriteLine($"POST batch: {sent.Success}\n{sent.PayloadData}");

            Console.WriteLine($"validate at {HitTrackingValidator.RequestUrl}:");
            Console.WriteLine(HitTrackingValidator.SendHit(SendMethod.Get, batch[1]).Result);
        }
    }
}
