/*
 * Two screenshot modes, full screen and windowed, valued 0 and 1.
 */
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx.Models
{
    public enum ScreenshotMode
    {
        FullScreen,
        Windowed,
        MostPopularType = Windowed,
    }
}
