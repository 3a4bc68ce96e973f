/*
 * Groups the screenshot settings, the video-capture settings and a save directory into one
 * data-contract object so the three serialize together. Either nested config may be null.
 */
namespace Ixtelin.Component.FPSServiceEx.Models
{
    [System.Runtime.Serialization.DataContract]
    public class CaptureConfig
    {
        [System.Runtime.Serialization.DataMember]
        public ScreenshotConfig ScreenshotConfig { get; set; }

        [System.Runtime.Serialization.DataMember]
        public VideoCaptureConfig VideoCaptureConfig { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string SaveDirectory { get; set; }
    }
}
