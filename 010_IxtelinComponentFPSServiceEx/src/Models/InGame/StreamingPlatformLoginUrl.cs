/*
 * Holds the login details for one streaming platform as plain strings: the login URL and title,
 * the user name and password, and the RTMP URL with its stream key.
 */
namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    public class StreamingPlatformLoginUrl
    {
        public Evnelia.Model.FPS.StreamingPlatform StreamingPlatform { get; set; }

        public string Url { get; set; }

        public string Title { get; set; }


        public string UserName { get; set; }

        public string Password { get; set; }

        public string RtmpURL { get; set; }

        public string StreamKey { get; set; }


    }
}
