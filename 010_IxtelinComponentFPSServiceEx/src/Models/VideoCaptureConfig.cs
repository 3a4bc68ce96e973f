/*
 * Holds the video recording settings: hotkey, save folder, quality, resolution, frame rate, two
 * encoder names and an automatic-setting flag. Unlike StreamingConfig, FPS has no default here and
 * starts at 0.
 */
namespace Ixtelin.Component.FPSServiceEx.Models
{
    public class VideoCaptureConfig
    {

        public string Hotkey { get; set; }

        public string VideoSaveDirectory { get; set; }

        public Evnelia.Model.FPS.Quality Quality { get; set; }

        public Evnelia.Model.FPS.Resolution VideoResolution { get; set; }

        public int FPS { get; set; }

        public string EncoderName { get; set; }

        /// <summary>
        /// Pro Monitor上面的编码器名字
        /// </summary>
        public string EncoderNamePro { get; set; }


        /// <summary>
        /// 自动调整直播设置
        /// 使用设备能分析出最佳的设置-录播设置，目的让录制的视频不掉帧
        /// </summary>
        public bool UseAutomaticSetting { get; set; }
    }
}
