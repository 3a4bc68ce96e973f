/*
 * Holds each configurable hotkey as a string, one per action, in a data-contract object so the
 * whole set serializes together. Keys are not validated or checked for duplicates here, so two
 * actions can hold the same string.
 */
namespace Ixtelin.Component.FPSServiceEx.Models
{
    [System.Runtime.Serialization.DataContract]
    public class ShortcutKeyConfig
    {

        [System.Runtime.Serialization.DataMember]
        public string ClickableOverlayHotkey { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string MuteMicHotkey { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string MuteSystemAudioHotkey { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string PushToTalkHotkey { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ShowHideAnnotationHotkey { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ShowHideFpsHotkey { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ShowHideOverlayHotkey { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ShowHideTwitchChatHotkey { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ShowHideTwitchCommercialHotkey { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ShowHideWebcamHotkey { get; set; }

        /// <summary>
        /// The screenshot and video capture hotkeys also exist as ScreenshotConfig.Hotkey and
        /// VideoCaptureConfig.Hotkey. Nothing here keeps these copies in sync.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ScreenshotHotkey { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string VideoCaptureHotKey { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string StartStopStreamHotkey { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ShowHideBRBHotkey { get; set; }
    }
}
