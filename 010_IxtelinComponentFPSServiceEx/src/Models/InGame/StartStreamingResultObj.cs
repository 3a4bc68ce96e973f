/*
 * Returns the outcome of starting a stream: the result code, live link and resolution, plus an
 * untyped Parameter that callers must cast.
 */
namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    public class StartStreamingResultObj
    {
        public string LiveLink { get; set; }

        public Evnelia.Model.FPS.StartStreamingResult Result { get; set; }

        public Evnelia.Model.FPS.Resolution Resolution { get; set; }


        /// <summary>
        /// 透传一些数据
        /// </summary>
        public object Parameter { get; set; }
    }
}
