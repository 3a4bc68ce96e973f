/*
 * Actions a hotkey can be bound to, numbered from 0 in the declared order, so inserting a member
 * shifts every later value.
 */
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx.Models
{
    public enum HotkeyType
    {
        Screenshot,
        VideoCapture,
        ClickableOverlay,
        Mic,
        SystemAudio,
        PushToTalk,
        Annotation,
        FPS,
        Overlay,
        Chat,
        Streaming,
        Webcam,
        Commercial,
        BRB
    }
}
