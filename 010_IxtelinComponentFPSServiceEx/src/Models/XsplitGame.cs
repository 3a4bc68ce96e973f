/*
 * Describes one captured game with identifiers, size and flags kept as strings, plus lastframets
 * and the render and capture frame rates as doubles.
 */
namespace Ixtelin.Component.FPSServiceEx.Models
{
    public class XsplitGame
    {
        public string pid { get; set; }
        public string handle { get; set; }
        public string hwnd { get; set; }
        public string GapiType { get; set; }
        public string width { get; set; }
        public string height { get; set; }
        public string flags { get; set; }
        public string wndname { get; set; }
        public double lastframets { get; set; }
        public double fpsRender { get; set; }
        public double fpsCapture { get; set; }
    }
}
