/*
 * Kinds of configuration, implicitly numbered from 0 in the declared order.
 */
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx.Models
{
    public enum ConfigType
    {
        Common,
        Capture,
        Shortcut,
        Streaming,
        Webcam,
        FPS
    }
}
