namespace Ixtelin.Component.FPSServiceEx.Models
{
    /// <summary>The hotkey actions the overlay is told about when a key is pressed.</summary>
    public enum ShortcutKeyType
    {
        CaptureImage,
        StartStopVideoCapture,
        StartStopStreaming,
        ShowHideFps,
        ShowHideOverlay,
        ShowHideAnnotation,
        ShowHideBRB,
        ShowHideWebcam,
        ShowHideTwitchChat,
        ShowHideTwitchCommercial,
        OpenCloseMic,
        OpenCloseSystemAudio,
        StartTalk,
    }
}
