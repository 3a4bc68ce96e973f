using Ixtelin.Evnelia.Model.FPS;

namespace Ixtelin.Component.FPSServiceEx.Models.Account
{
    /// <summary>A streaming platform account kept in the config; Info is the platform's own account model.</summary>
    public class StreamingAccount
    {
        public string Name { get; set; }

        public StreamingPlatform Platform { get; set; }

        public bool IsSelected { get; set; }

        public dynamic Info { get; set; }

        /// <summary>The public address of the account's channel, once the platform has given it.</summary>
        public string ShareLink { get; set; }
    }

    public class AuthCodeResult
    {
        public string Code { get; set; }

        public bool IsComplete { get; set; }

        public bool IsFirst { get; set; }
    }

    public class AzubuInfo
    {
        public string Key { get; set; }

        public string RtmpUrl { get; set; }

        public string StreamName { get; set; }

        public string ChannelName { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as AzubuInfo;
            return other != null && Key == other.Key && RtmpUrl == other.RtmpUrl && StreamName == other.StreamName && ChannelName == other.ChannelName;
        }

        public override int GetHashCode()
        {
            return (Key ?? "").GetHashCode();
        }
    }
}
