namespace Ixtelin.Component.FPSServiceEx.Models
{
    public class TwitchInfo
    {
        public string Bitrate { get; set; }

        public string ServerId { get; set; }

        public string ServerName { get; set; }

        public string ServerUrl { get; set; }

        public string Token { get; set; }

        /// <summary>Same settings: the wrapper keeps its cached channel.</summary>
        public override bool Equals(object obj)
        {
            var other = obj as TwitchInfo;
            return other != null && Bitrate == other.Bitrate && ServerId == other.ServerId && ServerName == other.ServerName
                && ServerUrl == other.ServerUrl && Token == other.Token;
        }

        public override int GetHashCode()
        {
            return (Token ?? "").GetHashCode();
        }
    }
}
