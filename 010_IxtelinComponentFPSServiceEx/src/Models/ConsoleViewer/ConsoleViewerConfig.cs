/*
 * Stores the settings for a console viewer window: audio routing, aspect ratio, the selected
 * device and input, and the window's size and state.
 */
namespace Ixtelin.Component.FPSServiceEx.Models.ConsoleViewer
{
    public class ConsoleViewerConfig
    {
        /// <summary>
        /// 是否将音效发送给直播间
        /// </summary>
        public bool SendAudioToStreamOnly { get; set; }

        /// <summary>
        /// 是否保持设备的长宽比率
        /// </summary>
        public bool KeepAspectRatio { get; set; }


        /// <summary>
        /// Device description and device are separate strings, and nothing here links or validates
        /// them.
        /// </summary>
        public string DeviceDescription { get; set; }

        public string Device { get; set; }

        /// <summary>
        /// 设备画面
        /// </summary>
        public string Input { get; set; }

        public double WindowWidth { get; set; }

        public double WindowHeight { get; set; }

        /// <summary>
        /// AudioType and WindowState are plain ints, and no range is enforced here.
        /// </summary>
        public int AudioType { get; set; }

        /// <summary>
        /// 窗口状态，最大化，还原啥的
        /// </summary>
        public int WindowState { get; set; }

    }
}
