/*
 * Holds the webcam list, the chosen webcam and the webcam settings: hotkey, transparency, chroma
 * key options, a Realsense flag and an enable flag.
 */
using System.Collections.Generic;

namespace Ixtelin.Component.FPSServiceEx.Models
{
    public class WebcamConfig
    {
        Webcam selectedWebcam;

        public List<Webcam> Webcams { get; set; }

        /// <summary>
        /// 获取真正的选中的摄像头，有时候会是null，区分下FPSService.SelectedWebcam
        /// </summary>
        public Webcam RealSelectedWebcam
        {
            get
            {
                return selectedWebcam;
            }
        }

        /// <summary>
        /// 非真正的选中的摄像头，如果RealSelectedWebcam是null，则用默认摄像头，这样可以保证总是有数据
        /// </summary>
        public Webcam SelectedWebcam
        {
            // When no webcam is set, reading this property goes to FPSService.Instance, so that
            // singleton must be usable at that point. Assigning null restores the fallback.
            get
            {
                if (selectedWebcam == null)
                    return FPSService.Instance.DefaultWebcam;
                return selectedWebcam;
            }

            set
            {
                selectedWebcam = value;
            }
        }

        public string Hotkey { get; set; }

        public int Transparency { get; set; }

        public bool IsChromakeyEnable { get; set; }

        /// <summary>
        /// Unlike IsChromakeyEnable, this flag is nullable, so it can hold null as well as true or
        /// false.
        /// </summary>
        public bool? IsChromakeyEnablePro { get; set; }


        public bool IsRealsenseEnable { get; set; }

        public int ChromaThreshold { get; set; }

        public bool IsEnable { get; set; }

        public Evnelia.Model.FPS.PrimaryColor ChromakeyPrimaryColor { get; set; }




    }
}
