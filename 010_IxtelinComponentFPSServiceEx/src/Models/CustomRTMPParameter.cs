namespace Ixtelin.Component.FPSServiceEx.Models
{
    public class CustomRTMPParameter
    {
        public string RtmpURL { get; set; }

        public string StreamKey { get; set; }

        public string ShareURL { get; set; }
    }
}
