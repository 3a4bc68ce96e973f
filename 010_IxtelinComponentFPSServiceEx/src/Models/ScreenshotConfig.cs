/*
 * Holds the screenshot settings for serialization: an enable flag, a hotkey string, a mode, a save
 * directory and an image type.
 */
namespace Ixtelin.Component.FPSServiceEx.Models
{
    [System.Runtime.Serialization.DataContract]
    public class ScreenshotConfig
    {

        [System.Runtime.Serialization.DataMember]
        public bool EnableScreenshot { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Hotkey { get; set; }

        [System.Runtime.Serialization.DataMember]
        public ScreenshotMode Mode { get; set; }


        /// <summary>
        /// This directory is separate from CaptureConfig.SaveDirectory, and nothing here makes one
        /// fall back to the other.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string SaveDirectory { get; set; }

        [System.Runtime.Serialization.DataMember]
        public Evnelia.Model.System.ImageType ImageType { get; set; }
    }
}
