using System.Collections.Generic;
using Ixtelin.Component.FPSServiceEx.Models.ConsoleViewer;
using Ixtelin.Evnelia.Model.FPS;

namespace Ixtelin.Component.FPSServiceEx.Models
{
    /// <summary>All of the component's settings, kept by FPSConfigManager as one JSON file.</summary>
    public class AllConfig
    {
        public CaptureConfig CaptureConfig { get; set; }

        public ShortcutKeyConfig ShortcutKeyConfig { get; set; }

        public StreamingConfig StreamingConfig { get; set; }

        public WebcamConfig WebcamConfig { get; set; }

        public CommonConfig CommonConfig { get; set; }

        public FPSConfig FPSConfig { get; set; }

        public ConsoleViewerConfig ConsoleViewerConfig { get; set; }

        /// <summary>Streaming title by game name.</summary>
        public Dictionary<string, string> StreamingTitles { get; set; }

        /// <summary>Streaming game by game name.</summary>
        public Dictionary<string, string> StreamingGames { get; set; }
    }

    public class CommonConfig
    {
        public bool RecordAudio { get; set; }

        public bool RecordMic { get; set; }

        public string BRBImagePath { get; set; }

        public string WaterMarkImagePath { get; set; }

        public WatermarkPosition WatermarkPosition { get; set; }

        public bool IsEnableGamecast { get; set; }

        public bool IsShowBRB { get; set; }

        public bool? IsShowBRBPro { get; set; }

        public bool IsShowWatermark { get; set; }

        public bool IsShowOverlay { get; set; }

        public bool IsPressToTalk { get; set; }

        public int MicVolume { get; set; }

        public int SpeakerVolume { get; set; }

        public bool AllowGameSwitching { get; set; }

        public bool OnlyCaptureGame { get; set; }

        public bool CaptureCommsInGame { get; set; }

        public bool CaptureCortexInGame { get; set; }

        /// <summary>The chosen microphone; null when none was chosen (SelectedMicrophone then gives the default).</summary>
        public Microphone RealSelectedMicrophone { get; private set; }

        public Microphone SelectedMicrophone
        {
            get { return RealSelectedMicrophone ?? FPSService.Instance.DefaultMicrophone; }
            set { RealSelectedMicrophone = value; }
        }

        /// <summary>The chosen speaker; null when none was chosen (SelectedSpeaker then gives the default).</summary>
        public Speaker RealSelectedSpeaker { get; private set; }

        public Speaker SelectedSpeaker
        {
            get { return RealSelectedSpeaker ?? FPSService.Instance.DefaultSpeaker; }
            set { RealSelectedSpeaker = value; }
        }

        public LanguageType LanguageType { get; set; }

        public string CustomSetting { get; set; }
    }

    public class FPSConfig
    {
        public bool IsShowFPS { get; set; }

        public string Color { get; set; }

        public string Position { get; set; }

        public string Hotkey { get; set; }
    }

    public class Webcam
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public bool IsRealSense { get; set; }

        /// <summary>A capture card's input types (DirectShow connector names).</summary>
        public List<string> InputTypes { get; set; }
    }

    public class Size
    {
        public Size()
        {
        }

        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}
