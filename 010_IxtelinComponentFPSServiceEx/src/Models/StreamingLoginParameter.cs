/*
 * Carries the login input for a streaming platform as strings: title, URL, key, RTMP URL with
 * stream key, and user name with password.
 */
namespace Ixtelin.Component.FPSServiceEx.Models
{
    public class StreamingLoginParameter
    {
        public string Title { get; set; }
        public string Url { get; set; }

        public string Key { get; set; }

        public string RtmpURL { get; set; }

        public string StreamKey { get; set; }


        public string UserName { get; set; }

        public string Password { get; set; }

    }
}
