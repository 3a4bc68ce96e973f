/*
 * The desktop app's model library as far as the FPS service component uses it: the host-side
 * interfaces that InitInterface receives (the host implements them), and the models and enums that
 * pass between the host, the component and the in-game overlay.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Model.FPS;

namespace Ixtelin.Evnelia.Model
{
    /// <summary>The FPS service as the host sees it.</summary>
    public interface IFPSService
    {
        void InitInterface(ICortexLogger logger, IGamecastMedias gamecastMedias, IActivationInfoService activationInfoService,
            BigData.Interfaces.IGameCasterDetectModule gameCasterDetectModule, ISystemManager systemManager);

        Task InitModule(string userConfig);

        Task CleanupAsync();
    }

    public interface ICortexLogger
    {
        void PrintLog(string log, Exception exception, bool isDebug);
    }

    /// <summary>The host's media side: recorded files, share platforms and the pro dialogs.</summary>
    public interface IGamecastMedias
    {
        string ConfigDirectory { get; }

        event EventHandler<ShareFileInfoBase> OnShareProcessChaged;

        event EventHandler<ShareFileInfoBase> OnShareProcessComplete;

        IEnumerable<ShareFileInfoBase> GetRecordingFiles(string gameName, MediaTypes type);

        void SetStreamAndRecordInfoTipStatus(bool isShow);

        bool GetIfFirstTimeStream();

        Task<bool> IsFacebookTokenTimeout();

        Task<bool> IsYoutubeTokenTimeout();

        Task<bool> IsTwitterTokenTimeout();

        Uri GetFacebookLoginUri();

        Uri GetYoutubeLoginUri();

        Task<Uri> GetTwitterLoginUri();

        AuthResults SetFacebookToken(Uri url);

        AuthResults SetYoutubeToken(Uri url, string title);

        Task<AuthResults> SetTwitterToken(Uri url);

        Task<bool?> ShareTextToFaceBox(string text);

        bool ShareMediaToFaceBook(string fileName, string fullPath, string title, string description, ShareCommandType type);

        bool ShareMediaToYouTube(string fileName, string fullPath, string title, string description);

        Task<bool> ShareTextToTwitter(string text);

        void ShowReactiveInfo();

        void ShowUpgradToPro();
    }

    public interface IActivationInfoService
    {
        event EventHandler OnProStatusChanged;

        event EventHandler OnProFunctionOcuppy;

        ActivationData GetActivationInfo();

        void OcuppyProFuncion();

        void ReleaseProFunction();
    }

    public interface ISystemManager
    {
        event EventHandler<DeviceEvent> DeviceEventChanged;

        event EventHandler DefaultSpeakerDeviceChanged;
    }

    public enum DeviceEvent
    {
        DeviceChanged,
    }

    public class ActivationData
    {
        public bool IsPro { get; set; }

        public bool IsProSuspended { get; set; }
    }

    [Flags]
    public enum MediaTypes
    {
        Capture = 1,
        Recording = 2,
    }

    public enum AuthResults
    {
        Success,
        Failed,
    }
}

namespace Ixtelin.Evnelia.Model.BigData.Interfaces
{
    /// <summary>The host's usage statistics of streaming, recording and screenshots.</summary>
    public interface IGameCasterDetectModule
    {
        void StartStreaming(string gameName, StreamingPlatform platform, string videoDeviceName, bool isUseStargazer);

        void StopStreaming(string gameName);

        void StartRecording(string gameName, string videoDeviceName);

        void StopRecording(string gameName);

        void CaptureImage(string gameName);
    }
}

namespace Ixtelin.Evnelia.Model.Community
{
    public class ShareFileInfoBase
    {
        public string Name { get; set; }

        public string FullPath { get; set; }

        public string DirectoryPath { get; set; }

        public DateTime CreationTime { get; set; }

        public long TotalBytes { get; set; }

        public long TransferredBytes { get; set; }

        public long ProgressTotalBytes { get; set; }

        public string ErrorMessage { get; set; }
    }
}

namespace Ixtelin.Evnelia.Model.System
{
    /// <summary>The host application's commands; its main window handles Show by showing itself.</summary>
    public static class AppCommands
    {
        public static readonly global::System.Windows.Input.RoutedCommand Show = new global::System.Windows.Input.RoutedCommand("Show", typeof(AppCommands));
    }

    public enum ImageType
    {
        Png,
        Jpeg,
        Bmp,
        PNG = Png,
    }
}

namespace Ixtelin.Evnelia.Model.FPS
{
    public enum StreamingPlatform
    {
        Twitch,
        YouTube,
        Azubu,
        Hitbox,
        Douyu,
        Pandatv,
        Facebook,
        Custom,
        Youtube = YouTube,
        Lcs = Azubu,
        CustomRTMP = Custom,
    }

    public enum SharePlatform
    {
        Facebook,
        Youtube,
        Twitter,
    }

    public enum ShareFileType
    {
        Capture,
        Recording,
        Text,
    }

    public enum ShareCommandType
    {
        Capture,
        Recording,
    }

    public enum Quality
    {
        Low,
        VeryHigh,
        UltraHigh,
    }

    public enum Resolution
    {
        Res720p,
        Res1080p,
        Resolution1440P,
        Resolution2160P,
        Resolution3072,
    }

    public enum PrimaryColor
    {
        Green,
    }

    public enum StreamingStatus
    {
        Stop,
        Starting,
        Established,
        Published,
        Started = Starting,
    }

    public enum RecordingStatus
    {
        Stop,
        Started,
    }

    public enum CaptureResult
    {
        Success,
        Capturing,
        DriveNotExist,
        EncoderError,
        Error,
        Exception,
        Sucess = Success,
    }

    public enum StartStreamingResult
    {
        Success,
        Failed,
        IsRunning,
        NetworkError,
        AccountExpired,
        AccountNotReady,
        EncoderNotFound,
        GetChannelError,
        NoRecording,
        SomeParamsAreWrong,
        GenericError,
        NormalError,
        UnkownError,
        Ok = Success,
        Noerror = Success,
    }

    public enum StartRecordingResult
    {
        Success,
        Failed,
        EncoderNotSupported,
        Opearting,
        Noerror = Success,
    }

    public enum LanguageType
    {
        English,
    }

    /// <summary>An audio device as the game caster lists it; the Default* values are set on the system's defaults.</summary>
    public abstract class AudioDevice
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Adapter { get; set; }

        public string Adapterdev { get; set; }

        public string DataFlow { get; set; }

        public string State { get; set; }

        public string DSoundGuid { get; set; }

        public string WaveId { get; set; }

        public string DefaultConsole { get; set; }

        public string DefaultMultimedia { get; set; }

        public string DefaultCommunication { get; set; }

        public bool IsSelected { get; set; }
    }

    public class Microphone : AudioDevice
    {
    }

    public class Speaker : AudioDevice
    {
    }
}
