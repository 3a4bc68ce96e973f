/*
 * Part of FPSService that turns user settings into capture-engine calls and stored config. It
 * picks fallback audio and webcam devices when the saved choice is empty or missing from the
 * cached device list. It also forwards volume, push-to-talk, watermark, be-right-back image and
 * overlay settings, and keeps per-game stream titles and game names. Many setters first store the
 * value through FPSConfigManager, passing notifyJs and notifyCortex along, then apply it to
 * XSplitGameCasterEx.Instance, or reapply images only while IsStreaming or IsRecording is set.
 * Encoder names stay in cacheEncoderList after the first successful fetch, and text for the
 * separate viewer process goes through windowMessageHelper.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Component.FPSServiceEx.Native;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Evnelia.Model.System;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace Ixtelin.Component.FPSServiceEx
{
    public partial class FPSService : IFPSService
    {
        /// <summary>
        /// 读配置里的麦克风列表里选中的设备，如果选中的为null/none，或者列表里的设备不存在则选择一个默认设备
        /// </summary>
        /// <returns></returns>
        async Task SetDefaultMicrophone()
        {
            var allConfig = FPSConfigManager.AllConfig;
            // Without loaded config there is nothing to compare against, so no default is chosen.
            if (allConfig == null || allConfig.CommonConfig == null)
                return;
            var config = allConfig.CommonConfig;
            // A "none" name matches in any letter case, so "None" and "NONE" count as no selection
            // too.
            var isSelectedNone = config.RealSelectedMicrophone == null || string.Equals(config.RealSelectedMicrophone.Name, "none", StringComparison.InvariantCultureIgnoreCase);
            var cacheMicrophoneList = await cacheManager.GetCacheDataAsync<List<Microphone>>(cacheMicrophoneListID);
            // This stays false when the cache is empty (null), so a missing cache never forces a
            // reset by itself; devices are matched by Name only.
            bool isDeviceNonexistent = cacheMicrophoneList != null
                                        && config.RealSelectedMicrophone != null
                                        && cacheMicrophoneList.FirstOrDefault(m => m.Name == config.RealSelectedMicrophone.Name) == null;
            // A "none" selection only triggers a reset while RecordMic is on; a null selection or
            // a device gone from the cache always does.
            if ((config.RecordMic && isSelectedNone) || config.RealSelectedMicrophone == null || isDeviceNonexistent)
            {
                FPSConfigManager.AllConfig.CommonConfig.SelectedMicrophone = null;
          
                var tempMicrophone = await GetMicrophoneAsync();
                if (tempMicrophone != null)
                {
                    // Fallback order: the first device with a DefaultConsole, else index 1 when
                    // there are two or more, else index 0. For three devices with no
                    // DefaultConsole the second one, tempMicrophone[1], is chosen.
                    DefaultMicrophone = tempMicrophone.FirstOrDefault(m => m.DefaultConsole != null);
                    if (DefaultMicrophone == null)
                        DefaultMicrophone = tempMicrophone.Count > 1 ? tempMicrophone[1] : tempMicrophone[0];
                    // Passing save false applies the device to the engine without writing it back
                    // to config, and both notify flags are off as well.
                    await SetMicrophoneAsync(DefaultMicrophone, false ,false, false);
                }

            }
        }
        /// <summary>
        /// 读配置里的扬声器列表里选中的设备，如果选中的为null/none，或者列表里的设备不存在则选择一个默认设备
        /// </summary>
        /// <returns></returns>
        async Task SetDefaultSpeaker()
        {
            var allConfig = FPSConfigManager.AllConfig;
            if (allConfig == null || allConfig.CommonConfig == null)
                return;
            var config = allConfig.CommonConfig;
            // The speaker cache is read before the none check here, but the rule is the same as
            // for the microphone.
            var cacheSpeakerList = await cacheManager.GetCacheDataAsync<List<Speaker>>(cacheSpeakerListID);
            bool isSelectedNone = config.RealSelectedSpeaker == null || string.Equals(config.RealSelectedSpeaker.Name, "none", StringComparison.InvariantCultureIgnoreCase);
            bool isDeviceNonexistent = cacheSpeakerList != null
                                        && config.RealSelectedSpeaker != null
                                        && cacheSpeakerList.FirstOrDefault(m => m.Name == config.RealSelectedSpeaker.Name) == null;
            // Same reset rule as the microphone, gated on RecordAudio instead of RecordMic.
            if ((config.RecordAudio && isSelectedNone) || config.RealSelectedSpeaker == null || isDeviceNonexistent)
            {
              
                FPSConfigManager.AllConfig.CommonConfig.SelectedSpeaker = null;
                var tempSpeaker = await GetSpeakerAsync();
  
                if (tempSpeaker != null)
                {

                    DefaultSpeaker = tempSpeaker.FirstOrDefault(m => m.DefaultConsole != null);
                    if (DefaultSpeaker == null)
                        DefaultSpeaker = tempSpeaker.Count > 1 ? tempSpeaker[1] : tempSpeaker[0];
                    // save false leaves the stored selection null, as set above; only the engine
                    // and DefaultSpeaker hold the chosen device.
                    await SetSpeakerAsync(DefaultSpeaker, false, false, false);
                }
            }
        }
        /// <summary>
        /// 读配置里的摄像头列表里选中的设备，如果选中的为null/none，或者列表里的设备不存在则选择一个默认设备
        /// </summary>
        /// <returns></returns>
        async Task<List<Models.Webcam>> SetDefaultWebcams()
        {
            var allConfig = FPSConfigManager.AllConfig;
            if (allConfig == null)
                return null;
            // The full webcam list is returned to the caller whether or not a default is picked.
            var result = await GetWebcamsAsync();
           
            var webcamConfig = allConfig.WebcamConfig;
            // Index 1 is preferred whenever two or more webcams exist, otherwise index 0. For a
            // list of two, result[1] becomes the default.
            var defaultCamera = result.Count > 1 ? 1 : 0;
            var isSelectedNone = webcamConfig.RealSelectedWebcam == null || string.Equals(webcamConfig.RealSelectedWebcam.Key, "none", StringComparison.InvariantCultureIgnoreCase);
            var cacheWebcamList = await cacheManager.GetCacheDataAsync<List<Models.Webcam>>(cacheWebcamListID);
            // Webcams are matched by Key, not Name, unlike the audio devices.
            bool isDeviceNonexistent = cacheWebcamList != null
                                        && webcamConfig.RealSelectedWebcam != null
                                        && cacheWebcamList.FirstOrDefault(m => m.Key == webcamConfig.RealSelectedWebcam.Key) == null;
            if ((webcamConfig.IsEnable && isSelectedNone) || webcamConfig.RealSelectedWebcam == null || isDeviceNonexistent)
            {
                FPSConfigManager.AllConfig.WebcamConfig.SelectedWebcam = null;
                // Only DefaultWebcam is set here; unlike the audio fallbacks, no engine call
                // applies the webcam.
                DefaultWebcam = result[defaultCamera];
            }
            return result;
        }
        async void NotifyFrameDrop(bool isDrop)
        {
            // Only a change of state is sent: two calls with true in a row send one "FrameDroped"
            // message.
            if (isNotifiedFrameDropped == isDrop)
                return;
            await FPSManagerWrapper.NotifyInGameAsync("FrameDroped", isDrop);
            // The flag is updated after the message is awaited, so a call that arrives while the
            // send is still pending still sees the old state.
            isNotifiedFrameDropped = isDrop;
        }
        internal void RaiseStreamingStart()
        {
            RaiseStreamingStatusChanged(StreamingStatus.Starting, true);
            // The stopwatch is created once and reused; Stopwatch.Start resumes from any elapsed
            // time it already holds rather than resetting it.
            if (streamingStopwatch == null)
                streamingStopwatch = new Stopwatch();
            streamingStopwatch.Start();
            SetStreamAndRecordInfoTipStatus(true);
        }

        internal void KillProcess(string processName)
        {
            // One try covers the whole loop, so an exception from any process ends the loop and is
            // only logged.
            try
            {
                Process[] processArr = Process.GetProcessesByName(processName);
                if (processArr == null || processArr.Length < 1)
                    return;
                var fileName = processArr[0].MainModule.FileName;
                foreach (Process p in processArr)
                {
                    p.Kill();
                }
            }
            catch (Exception ex)
            {
                PrintLog(String.Format("KillProcess Error:{0}", ex.Message));
            }
        }

        string GetStreamingStatus(string sourceGameName)
        {
            var config = FPSConfigManager.AllConfig.StreamingTitles;
            // Falls back to the game name itself when no title is stored, so an unknown "Foo"
            // yields "Foo" and null yields null.
            return sourceGameName != null && config.ContainsKey(sourceGameName) ? config[sourceGameName] : sourceGameName;
        }

        string GetStreamingGame(string sourceGameName)
        {
            var config = FPSConfigManager.AllConfig.StreamingGames;
            // Same lookup as GetStreamingStatus, but against the stored game names.
            return sourceGameName != null && config.ContainsKey(sourceGameName) ? config[sourceGameName] : sourceGameName;
        }

        internal async Task SetStreamingTitle(string sourceGameName, GameTitleInfo info)
        {

            if (string.IsNullOrEmpty(sourceGameName))
                return;
            var titlesConfig = FPSConfigManager.AllConfig.StreamingTitles;
            var gameTitlesConfig = FPSConfigManager.AllConfig.StreamingGames;
            if (info.SourceGameName == null)
                info.SourceGameName = sourceGameName;
            // The viewer flag is set by comparing SourceGameName against a fixed viewer name,
            // ignoring case.
            info.IsConsoleViewer = info.SourceGameName.Equals("Ixtelin Cortex Gamecaster", StringComparison.InvariantCultureIgnoreCase);
            // Both dictionaries are written before any server call, so the stored title and game
            // stay even if the update below fails.
            titlesConfig[sourceGameName] = info.Status;
            gameTitlesConfig[sourceGameName] = info.GameName;
            // streaming title
            if (IsStreaming && info.Status != null && info.GameName != null)
            {
                // While streaming, the new title goes to the server, and LastGameTitleInfo only
                // advances when the server accepts it; no GameChanged event is raised on this
                // path.
                var isOk = await UpdateCurrentGameNameToServer(info, false);
                if (isOk)
                    LastGameTitleInfo = info;
            }
            else
            {
                var oldGameName = LastGameTitleInfo == null ? null : LastGameTitleInfo.GameName;
                var currentGameName = info == null ? sourceGameName : info.GameName;
                // A change is raised only for a non-null new name that differs from the last one,
                // so repeating the same game raises nothing.
                var isGameChanged = oldGameName != currentGameName && currentGameName != null;
                if (isGameChanged)
                    RaiseGameChanged(currentGameName);
                // LastGameTitleInfo is replaced even when no change was raised.
                LastGameTitleInfo = info;
            }
        }

        /// <summary>
        /// Get the encoder list
        /// </summary>
        /// <returns></returns>
        public async Task<List<string>> GetCacheEncoderListAsync()
        {
            if (cacheEncoderList != null)
            {
                // The cached path returns the list without sending the in-game ResponseApiResult
                // message that a first fetch sends.
                SetDefaultEncoder();
                return EncoderListToPublic(cacheEncoderList);
            }
            else
            {
                // On a cold cache this fetches, fills the cache and notifies the game, and it may
                // return null if the fetch gave nothing.
                var result = await GetEncoderListAsync();
                SetDefaultEncoder();
                return result;
            }
        }
        /// <summary>
        /// Get the encoder list
        /// </summary>
        /// <returns></returns>
        public async Task<List<string>> GetEncoderListAsync()
        {
            if (cacheEncoderList == null)
            {
                // The engine is asked only once; later calls reuse the cached list.
                cacheEncoderList = await XSplitGameCasterEx.Instance.GetEncoderListAsync();
            }
            if (cacheEncoderList == null)
            {
                // A null fetch leaves the cache null, so the next call asks the engine again.
                return null;
            }
            var publicList = EncoderListToPublic(cacheEncoderList);
            var result = new ApiResult<object>()
            {
                ApiName = "GetEncoderList",
                IsOk = true,
                Result = publicList,
            };
            // The in-game side receives the same public list, wrapped as a successful ApiResult
            // named GetEncoderList.
            await FPSManagerWrapper.NotifyInGameAsync("ResponseApiResult", result);
            return publicList;
        }
        internal async Task SetMicrophoneVolumeAsync(int volume, bool notifyJs = true, bool notifyCortex = true)
        {

            await XSplitGameCasterEx.Instance.SetMicrophoneVolumeAsync(volume);
            var config = FPSConfigManager.AllConfig.CommonConfig;
            // With push-to-talk on, the microphone is not switched on here, so a volume change
            // alone never opens it.
            if (!config.IsPressToTalk)
            {
                await XSplitGameCasterEx.Instance.SetMicrophoneEnableAsync(true);
            }
            await FPSConfigManager.SetMicrophoneVolumeAsync(volume, notifyJs, notifyCortex);
            // Mic recording is switched on and reported to both sides whenever the volume changes.
            FPSConfigManager.SetRecordingMicSoundAsync(true, true, true);
            await CheckMicrophoneStatus();
        }

        internal async Task SetSpeakerVolumeAsync(int volume, bool notifyJs = true, bool notifyCortex = true)
        {
            await XSplitGameCasterEx.Instance.SetSpeakerVolumeAsync(volume);
            // Unlike the microphone, the speaker is switched on without any push-to-talk check.
            await XSplitGameCasterEx.Instance.SetSpeakerEnableAsync(true);
            await FPSConfigManager.SetSpeakerVolumeAsync(volume, notifyJs, notifyCortex);
            FPSConfigManager.SetRecordingSystemAudio(true, true, true);
            await CheckSpeakerStatus(); 
        }

        #region ... 实现自接口...

        public async Task SetLanguageTypeAsync(LanguageType type, bool notifyJs = true, bool notifyCortex = true)
        {
            await FPSConfigManager.SetLanguageTypeAsync(type, notifyJs, notifyCortex);
            await SetConsoleViewerLanguage();
        }
        public async Task SetConsoleViewerLanguage()
        {
            try
            {
                var langList = new Dictionary<string, string>();
                var langDictionaryList = System.Windows.Application.Current.Resources;
                // Walks the merged dictionaries from last to first. After one pass the six keys
                // are present, so the loop always stops at the last dictionary; the break also
                // keeps Add from throwing on duplicate keys. Keys missing from that dictionary are
                // sent as null, and with no merged dictionaries an empty map is sent.
                for (int i = langDictionaryList.MergedDictionaries.Count - 1; i >= 0; i--)
                {
                    langList.Add("GameCast_SendAudioToStream", langDictionaryList.MergedDictionaries[i]["GameCast_SendAudioToStream"]?.ToString());
                    langList.Add("GameCast_AspectRatio", langDictionaryList.MergedDictionaries[i]["GameCast_AspectRatio"]?.ToString());
                    langList.Add("GameCast_ConsoleViewerAudio", langDictionaryList.MergedDictionaries[i]["GameCast_ConsoleViewerAudio"]?.ToString());
                    langList.Add("GameCast_StreamError_upper", langDictionaryList.MergedDictionaries[i]["GameCast_StreamError_upper"]?.ToString());
                    langList.Add("GameCast_StreamErrorInfo", langDictionaryList.MergedDictionaries[i]["GameCast_StreamErrorInfo"]?.ToString());
                    langList.Add("GameCast_VideoBoxDisconnected", langDictionaryList.MergedDictionaries[i]["GameCast_VideoBoxDisconnected"]?.ToString());
                    if (langList.Count > 0)
                    {
                        break;
                    }
                }

                if (windowMessageHelper != null)
                {
                    await windowMessageHelper.SendMessageByProcessAsync(gameCasterViewerExe, "Lang", langList);
                }
            }
            catch (Exception e)
            {
                // Failures, such as no current Application, only go to debug output.
                Debug.WriteLine($"SetConsoleViewerLanguage Ex {e}");
            }
        }

        public async Task NotifyConsoleViewer(string action, string data = null)
        {
            // Without a message helper the call is silently skipped.
            if (windowMessageHelper != null)
            {
                await windowMessageHelper.SendMessageByProcessAsync(gameCasterViewerExe, action, data);
            }
        }
        public async Task SetIsShowBRBAsync(bool isShowBRB, bool notifyJs = true, bool notifyCortex = true)
        {
            await FPSConfigManager.SetIsShowBRBAsync(isShowBRB, notifyJs, notifyCortex);
            // Outside recording or streaming the setting is only stored, to be used the next time
            // output starts.
            if (IsRecording || IsStreaming)
            {
                await ApplyBRBAsync();
            }
        }
        public async Task SetIsShowWatermarkAsync(bool isShow, bool notifyJs = true, bool notifyCortex = true)
        {
            var activeInfo = await GetActivationInfo();
            // Without Pro activation the call returns before storing anything, so the setting does
            // not change.
            if (activeInfo == null || !activeInfo.IsPro)
                return;
            await FPSConfigManager.SetIsShowWatermarkAsync(isShow, notifyJs, notifyCortex);
            if (IsStreaming)
            {
                // Streaming and recording each get their own watermark reapplied, and only while
                // active.
                await ApplyStreamingWatermarkAsync();
            }
            if (IsRecording)
            {
                await ApplyRecordingWatermarkAsync();
            }
        }
        public async Task SetWatermarkAsync(string waterMarkImagePath, bool notifyJs = true, bool notifyCortex = true)
        {
            await FPSConfigManager.SetWatermarkAsync(waterMarkImagePath, notifyJs, notifyCortex);
            // A new watermark image is reapplied to the stream only; recording is not reapplied
            // here.
            if (IsStreaming)
            {
                await ApplyStreamingWatermarkAsync();
            }
        }
        public async Task SetBRBAsync(string imagePath, bool notifyJs = true, bool notifyCortex = true)
        {
            await FPSConfigManager.SetBRBAsync(imagePath, notifyJs, notifyCortex);
            if (IsRecording || IsStreaming)
            {
                await ApplyBRBAsync();
            }
        }
        public async Task<bool> EnableGamecastAsync(bool isEnable, bool cleanConfig = false)
        {
            try
            {
                var result = await SafetyEnableGamecastAsync(isEnable);
                Debug.WriteLine($"EnableGamecastAsync {isEnable},REsult：{result}");
                // cleanConfig clears the stored config instead of saving the enable flag. The flag
                // is saved with notifyJs off and notifyCortex on.
                if (cleanConfig)
                    FPSConfigManager.Cleanup();
                else
                    await FPSConfigManager.SetIsEnableGamecastAsync(isEnable, false, true);
                return result;
            }
            catch (Exception e)
            {
                PrintLog("EnableGamecast Ex:" + e);
                // An exception from the enable step or from the config step both yield false, even
                // when enabling itself succeeded.
                return false;
            }
        }
        public Task SetIsShowOverlayAsync(bool isShow, bool notifyJs = true, bool notifyCortex = true)
        {

            // The synchronous setter runs on the thread pool; the returned task completes when it
            // finishes and carries any exception it throws.
            return Task.Run(() =>
            {
                FPSConfigManager.SetIsShowOverlay(isShow, notifyJs, notifyCortex);
            
            });

        }
        public async Task SetIsPressToTalkAsync(bool isPressToTalk, bool notifyJs = true, bool notifyCortex = true)
        {
            await FPSConfigManager.SetIsPressToTalkAsync(isPressToTalk, notifyJs, notifyCortex);
            // Turning push-to-talk on closes the mic and stops mic recording; turning it off only
            // stores the flag and does not reopen the mic.
            if (isPressToTalk)
            {
                await XSplitGameCasterEx.Instance.SetMicrophoneEnableAsync(!isPressToTalk);
                FPSConfigManager.SetRecordingMicSoundAsync(!isPressToTalk, true, true);
                await CheckMicrophoneStatus();
            }

        }
        public async Task SetSpeakerAsync(Speaker speaker, bool notifyJs = true, bool notifyCortex = true, bool save = true)
        {
            // A null or "none" speaker also switches off the speaker and system-audio recording.
            if (speaker == null || string.Equals(speaker.Name, "none", StringComparison.InvariantCultureIgnoreCase)) //设备为空或none时，关闭音频设备
            {
                await XSplitGameCasterEx.Instance.SetSpeakerEnableAsync(false);
                FPSConfigManager.SetRecordingSystemAudio(false, notifyJs, notifyCortex);
            }
            // The speaker, even when null or "none", is still handed to the engine.
            await XSplitGameCasterEx.Instance.SetSpeakerAsync(speaker);
            // Defaults chosen by SetDefaultSpeaker pass save false, so only explicit selections
            // reach config.
            if (save)
                await FPSConfigManager.SetSpeakerAsync(speaker, notifyJs, notifyCortex);
        }

        public async Task SetMicrophoneAsync(Microphone microphone, bool notifyJs = true, bool notifyCortex = true, bool save = true)
        {
            // Same shutdown rule as SetSpeakerAsync: a null or "none" microphone switches off the
            // mic and mic recording.
            if (microphone == null || string.Equals(microphone.Name, "none", StringComparison.InvariantCultureIgnoreCase)) //设备为空或none时，关闭音频设备
            {
                await XSplitGameCasterEx.Instance.SetMicrophoneEnableAsync(false);
                FPSConfigManager.SetRecordingMicSoundAsync(false, notifyJs, notifyCortex);
            }
            await XSplitGameCasterEx.Instance.SetMicrophoneAsync(microphone);
            if (save)
                await FPSConfigManager.SetMicrophoneAsync(microphone, notifyJs, notifyCortex);
        }

        public async Task SetRecordingSystemAudioAsync(bool isRecordAudio, bool notifyJs = true, bool notifyCortex = true)
        {
            var selectedSpeaker = FPSConfigManager.AllConfig.CommonConfig.SelectedSpeaker;
            var cacheSpeakerList = await cacheManager.GetCacheDataAsync<List<Speaker>>(cacheSpeakerListID);
            // With no cached speaker list, or a list of exactly one entry, recording is forced off
            // whatever the caller asked.
            if (cacheSpeakerList == null || cacheSpeakerList.Count == 1)
                isRecordAudio = false;
            await XSplitGameCasterEx.Instance.SetSpeakerEnableAsync(isRecordAudio);
            FPSConfigManager.SetRecordingSystemAudio(isRecordAudio, notifyJs, notifyCortex);
            // The fallback check runs after the flag has been passed to FPSConfigManager, since
            // its reset rule reads config.RecordAudio.
            await SetDefaultSpeaker();
            await CheckSpeakerStatus();
        }

        #endregion
    }
}
