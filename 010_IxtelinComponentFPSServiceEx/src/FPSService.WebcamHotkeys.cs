/*
 * Connects the service's streaming, chat, webcam and hotkey settings to two back ends:
 * FPSConfigManager stores each value and notifies listeners, while XSplitGameCasterEx or
 * FPSManagerWrapper applies it to the capture engine or native layer. The isWebcamOpened field is
 * set by the out-of-game open and close calls, and RefreshWebcamAsync reads it. The webcam list is
 * cached under cacheWebcamListID, with a "none" entry at index 0, and SetWebcamEnable reads that
 * cache to decide whether any real camera exists. Chromakey and the RealSense mode exclude each
 * other: enabling either one clears the other in the config. Hotkeys are kept as
 * "key,ctrl,alt,shift" strings, and a combination already held by a different action is refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Native;

namespace Ixtelin.Component.FPSServiceEx
{
    public partial class FPSService : Evnelia.Model.IFPSService
    {
        /// <summary>
        /// Stores the quality in the config first, then pushes it to the capture engine.
        /// </summary>
        public async Task SetStreamingQualityAsync(Evnelia.Model.FPS.Quality quality, bool notifyJs = true, bool notifyCortex = true)
        {
            await FPSConfigManager.SetStreamingQualityAsync(quality, notifyJs, notifyCortex);
            await XSplitGameCasterEx.Instance.SetStreamingQualityAsync(quality);
        }

        public async Task SetChatNameColorAsync(string NameColor, bool notifyJs = true, bool notifyCortex = true)
        {
            await FPSConfigManager.SetChatNameColorAsync(NameColor, notifyJs, notifyCortex);
        }

        public async Task SetChatTextColorAsync(string TextColor, bool notifyJs = true, bool notifyCortex = true)
        {
            await FPSConfigManager.SetChatTextColorAsync(TextColor, notifyJs, notifyCortex);
        }

        public void SetStreamingAutomaticSetting(bool useAutomatic, bool notifyJs = true, bool notifyCortex = true)
        {
            FPSConfigManager.SetStreamingAutomaticSetting(useAutomatic, notifyJs, notifyCortex);
        }

        /// <summary>
        /// Returns null without opening anything when no webcam is selected or the "none" entry is
        /// selected, and also when ApplyWebcamAsync reports failure.
        /// </summary>
        public async Task<Component.FPSServiceEx.Models.Size> OpenWebcamOutGameAsync(IntPtr handle)
        {
            Webcam config = FPSConfigManager.AllConfig.WebcamConfig.SelectedWebcam;
            if (config == null || config.Key == "none")
                return null;
            bool isOk = await ApplyWebcamAsync();
            if (!isOk)
                return null;
            // The flag is raised before the engine call, so RefreshWebcamAsync can act once this
            // method has got past the checks.
            isWebcamOpened = true;
            // The window handle is passed to the engine as its string form. The returned size is
            // held until the end of the method.
            Component.FPSServiceEx.Models.Size tem = await XSplitGameCasterEx.Instance.OpenWebcamAsync(handle.ToString());
            await ApplyChromakeyAsync();

            // Waits two seconds after chromakey is applied before the size goes back to the
            // caller.
            await Task.Delay(2000);

            return tem;
        }

        /// <summary>
        /// Clears the flag first, so RefreshWebcamAsync stops forwarding handles even while the
        /// close is still pending.
        /// </summary>
        public async Task CloseWebcamAsync()
        {
            this.isWebcamOpened = false;
            await XSplitGameCasterEx.Instance.CloseWebcam();
        }

        /// <summary>
        /// Does nothing unless OpenWebcamOutGameAsync has run and CloseWebcamAsync has not.
        /// Otherwise it points the engine's preview window property at the given handle string.
        /// </summary>
        public async Task RefreshWebcamAsync(string windowhandler)
        {
            if (!this.isWebcamOpened)
                return;
            await XSplitGameCasterEx.Instance.SetGamecasterProperty("camera\\preview-wnd", windowhandler);

        }

        /// <summary>
        /// 是否安装Intel RealSense
        /// </summary>
        public async Task<bool> CheckWebcamRealSenseAvailable()
        {
            try
            {
                // No selection, or a key equal to "none" in any letter case, means there is no
                // camera to query, so false is returned without calling the engine.
                Webcam currentWebcam = FPSConfigManager.AllConfig.WebcamConfig.SelectedWebcam;
                if (currentWebcam == null || string.Equals(currentWebcam.Key, "none", StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }

                 
                bool isOk = await XSplitGameCasterEx.Instance.GetWebcamRealSenseAvailable();
               

                return isOk;

            }
            catch (Exception ex)
            {

                // Any failure in the query is reported as false, the same as "not available".
                return false;
            }
        }
        /// <summary>
        /// 下载
        /// </summary>
        public void InstallRealsenseRunTime()
        {

            try
            {
                // Starts the installer by file name relative to the process's working directory.
                // The arguments are passed unchanged, and a failure to start is ignored.
                System.Diagnostics.Process.Start("intel_rs_sdk_runtime_websetup_10.0.26.0396.exe", "--finstall=core,personify --fnone=all");
            }
            catch (Exception)
            {

            }


        }

        /// <summary>
        /// 进入Q&A页面
        /// </summary>
        public void NavigateRealsenseQAWeb()
        {

            try
            {
                // Opens the fixed help page through explorer.exe. Failures are swallowed.
                System.Diagnostics.Process.Start("explorer.exe", "http://www.vendor-support.example/gaming-broadcaster/stargazer/");
            }
            catch (Exception)
            {

            }


        }

        /// <summary>
        /// 判断Realsense Runtime是否安装
        /// </summary>
        public bool CheckRealsenseRuntimeInstalled()
        {
            bool isInstalled = false;

            // Opens the 64- or 32-bit view of HKLM according to RegistryView.Default, which
            // matches the bitness of the current process.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default);
            Microsoft.Win32.RegistryKey registryKey = null;

            try
            {
                registryKey = key.OpenSubKey("SOFTWARE\\Intel\\RSSDK\\v10\\Components\\personify", false);
                if (registryKey == null)
                {
                    // A missing subkey means not installed. The finally block still disposes the
                    // base key.
                    return false;
                }
                var value = registryKey.GetValue("Version");
                if (value == null) return false;
                // The value is read again and turned into a string. An empty string means not
                // installed.
                string requestID = registryKey.GetValue("Version").ToString();
                if (string.IsNullOrEmpty(requestID))
                {
                    return false;
                }
                // A value that does not parse as a Version throws here, and the empty catch then
                // leaves the result false.
                Version installedVersion = new Version(requestID);
                Version expectVersion = new Version("8.0.24.6528");
                // Versions compare field by field. For example, "8.1" is above the minimum because
                // its minor field 1 beats 0, while "8.0.24.6527" is below it and yields false.
                if (installedVersion >= expectVersion)
                {
                    isInstalled = true;
                }


            }
            catch { }
            finally
            {
                // Both keys are released on every path, including the early returns inside the
                // try.
                registryKey?.Dispose();
                key.Dispose();
            }

            return isInstalled;
        }

        /// <summary>
        /// In-game counterpart of OpenWebcamOutGameAsync. It does not touch isWebcamOpened or
        /// return a size, and any exception is swallowed.
        /// </summary>
        internal async Task OpenWebcamInGameAsync()
        {
            try
            {
                bool isOk = await ApplyWebcamAsync();
                if (!isOk)
                    return;
                await XSplitGameCasterEx.Instance.OpenWebcamAsyncEx();
                await ApplyChromakeyAsync();
            }
            catch (Exception ex)
            {

            }


        }

        internal async Task CloseWebcamInGame()
        {
            await XSplitGameCasterEx.Instance.CloseWebcamInGame();
        }

        /// <summary>
        /// Null or "none" (any case) first shuts both the out-of-game and in-game webcams and turns
        /// the webcam setting off. The selection is still saved to the config afterwards.
        /// </summary>
        public async Task SetWebcamAsync(Webcam webcam, bool notifyJs = true, bool notifyCortex = true)
        {
            bool isNone = false;

            if (webcam == null || string.Equals(webcam.Key, "none", StringComparison.InvariantCultureIgnoreCase))
            {
                await CloseWebcamAsync();
                await CloseWebcamInGame();
                await SetWebcamEnable(false, true, true);
                isNone = true;
            }


            await FPSConfigManager.SetWebcamAsync(webcam, notifyJs, notifyCortex);

            // Only a real camera key is forwarded to the engine. The "none" path ends after
            // saving.
            if (webcam == null || isNone)
                return;

            await XSplitGameCasterEx.Instance.SetWebcamAsync(webcam.Key);


        }

        /// <summary>
        /// A non-empty cached list is returned as is. Because every list this method stores starts
        /// with the "none" entry, a stored list is never empty.
        /// </summary>
        public async Task<List<Component.FPSServiceEx.Models.Webcam>> GetWebcamsAsync()
        {
            List<Component.FPSServiceEx.Models.Webcam> cacheWebcamList = await this.cacheManager.GetCacheDataAsync<List<Component.FPSServiceEx.Models.Webcam>>(cacheWebcamListID, TimeSpan.FromSeconds(1));
            if (cacheWebcamList != null && cacheWebcamList.Count > 0)
                return cacheWebcamList;

            cacheWebcamList = await XSplitGameCasterEx.Instance.GetWebcamsAsync();
            // A null result from the engine still yields a list that holds only the "none" entry
            // after the insert below.
            if (cacheWebcamList == null)
            {
                cacheWebcamList = new List<Component.FPSServiceEx.Models.Webcam>();
            }
            else
            {
                Webcam realSenseItem =null;

                // The display rename applies only when exactly one device is flagged IsRealSense.
                // With zero or two or more flagged devices the names are left unchanged.
                int realSenseCount = 0;
                foreach(var item in cacheWebcamList)
                {
                    if(item.IsRealSense)
                    {
                        realSenseItem = item;
                        realSenseCount++;

                    }
                }
                if (realSenseCount == 1 && realSenseItem != null)
                {
                    var mics = await GetMicrophoneAsync();
                    if (mics != null)
                    {
                         foreach (Evnelia.Model.FPS.Microphone mic in mics)
                        {
                           // The microphone name is lower-cased before the substring test, so the
                           // match ignores case. The first match renames the flagged webcam's
                           // display Value and ends the search.
                           if (mic.Name.ToLower().Contains("stargazer"))
                                {
                                    realSenseItem.Value = "Ixtelin Stargazer HD webcam";
                                    break;
                                }
                        }
                     }
                }
            }

           
            // The "none" entry always goes first. SetWebcamEnable treats a cached list of count 1
            // as having no real camera.
            cacheWebcamList.Insert(0, new Component.FPSServiceEx.Models.Webcam() { Key = "none", Value = "None" });

            await this.cacheManager.SetCacheDataAsync(cacheWebcamList, cacheWebcamListID);
            return cacheWebcamList;
        }

        internal async Task SetWebcamTransparencyAsync(int transparency, bool notifyJs = true, bool notifyCortex = true)
        {
            await FPSConfigManager.SetWebcamTransparencyAsync(transparency, notifyJs, notifyCortex);
        }

        /// <summary>
        /// Clears the RealSense flag in the config without any notification, because the two modes
        /// exclude each other. It then stores and sends the chromakey flag and reapplies the
        /// webcam. Chromakey settings are re-sent only if a webcam is open in or out of game.
        /// </summary>
        public async Task SetWebcamChromakeyEnableAsync(bool enable, bool notifyJs = true, bool notifyCortex = true)
        {
            await FPSConfigManager.SetWebcamRealsenseEnableAsync(false, false, false);
            await FPSConfigManager.SetWebcamChromakeyEnableAsync(enable, notifyJs, notifyCortex);
            await XSplitGameCasterEx.Instance.SetWebcamChromakeyEnableAsync(enable);
            await ApplyWebcamAsync();
            if (XSplitGameCasterEx.Instance.IsOpenWebcamInGame ||
            XSplitGameCasterEx.Instance.IsOpenWebcamOutGame)
            {
                await ApplyChromakeyAsync();
            }

        }

        /// <summary>
        /// 开启Realsense
        /// </summary>
        public async Task SetWebcamRealsenseMode(bool enable, bool notifyJs = true, bool notifyCortex = true)
        {

            // Mirror of SetWebcamChromakeyEnableAsync: chromakey is turned off silently before the
            // RealSense mode is stored and sent to the engine.
            await FPSConfigManager.SetWebcamChromakeyEnableAsync(false, false, false);
            await FPSConfigManager.SetWebcamRealsenseEnableAsync(enable, notifyJs, notifyCortex);
            await XSplitGameCasterEx.Instance.SetWebcamRealsensemodeAsync(enable);
            await ApplyWebcamAsync();

            if (XSplitGameCasterEx.Instance.IsOpenWebcamInGame ||
            XSplitGameCasterEx.Instance.IsOpenWebcamOutGame)
            {
                await ApplyChromakeyAsync();
            }


        }


        /// <summary>
        /// The engine receives the threshold before the config stores it.
        /// </summary>
        public async Task SetWebcamChromaThreshold(int chromaThreshold, bool notifyJs = true, bool notifyCortex = true)
        {

            await XSplitGameCasterEx.Instance.SetWebcamChromaThresholdAsync(chromaThreshold);
            await FPSConfigManager.SetWebcamChromaThresholdAsync(chromaThreshold, notifyJs, notifyCortex);

        }

        public async Task SetWebcamChromakeyPrimaryColorAsync(Evnelia.Model.FPS.PrimaryColor color, bool notifyJs = true, bool notifyCortex = true)
        {
            await XSplitGameCasterEx.Instance.SetWebcamChromakeyPrimaryColorAsync(color);
            // After a colour change, the saved threshold is sent again so the engine keeps using
            // it with the new colour. The colour itself is stored only after both engine calls.
            await XSplitGameCasterEx.Instance.SetWebcamChromaThresholdAsync(FPSConfigManager.AllConfig.WebcamConfig.ChromaThreshold);

            await FPSConfigManager.SetWebcamChromakeyPrimaryColorAsync(color, notifyJs, notifyCortex);
           
        }

        public async Task SetWebcamEnable(bool isEnable, bool notifyJs = true, bool notifyCortex = true)
        {
            Webcam config = FPSConfigManager.AllConfig.WebcamConfig.SelectedWebcam;
           
            // Reads the cache without the span argument used by GetWebcamsAsync. A missing list,
            // or one holding only the "none" entry, forces the setting off whatever the caller
            // asked.
            List<Component.FPSServiceEx.Models.Webcam> cacheWebcamList = await this.cacheManager.GetCacheDataAsync<List<Component.FPSServiceEx.Models.Webcam>>(cacheWebcamListID);
            if(cacheWebcamList==null||cacheWebcamList.Count==1)
                isEnable = false;
            

            FPSConfigManager.SetWebcamEnable(isEnable, notifyJs, notifyCortex);
            await SetDefaultWebcams();


        }

        /// <summary>
        /// Runs on a thread-pool thread: builds the default hotkey set, applies all of it, then
        /// notifies listeners. The default config is returned to the caller.
        /// </summary>
        public Task<ShortcutKeyConfig> RestoreHotkeyConfig(bool notifyJs, bool notifyCortex)
        {
            return Task.Run(() =>
                    {
                        ShortcutKeyConfig config = FPSConfigManager.CreateDefaultHotkeyConfig();
                        ApplyAllHotkey(config);
                        FPSConfigManager.NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
                        return config;
                    });
        }

        public Task<bool> SetHotkeyAsync(string key, HotkeyType type, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() => { return SetHotkey(key, type, notifyJs, notifyCortex); });
        }

        /// <summary>
        /// Parses the key text into a key code and modifier flags, then delegates to SetHotkeyCode.
        /// When save is true, the in-game save is raised whether or not the hotkey was accepted.
        /// </summary>
        public bool SetHotkey(string key, HotkeyType type, bool notifyJs = true, bool notifyCortex = true, bool save = true)
        {
            int keyValue;
            bool isCtrl;
            bool isAlt;
            bool isShift;
            AnalyzeShortcutKey(key, out keyValue, out isCtrl, out isAlt, out isShift);

            bool isSet = SetHotkeyCode(keyValue, isCtrl, isAlt, isShift, type, notifyJs, notifyCortex);
            if (save)
                FPSConfigManager.RaiseInGameSaveConfig();
            return isSet;
        }

        /// <summary>
        /// Returns true when the hotkey is registered, or when the same action already owns that
        /// combination. Returns false when another action holds it, when the native call fails, or
        /// when the type is not handled.
        /// </summary>
        public bool SetHotkeyCode(int keyValue, bool isCtrlPress, bool isAltPress, bool isShiftPress, HotkeyType type, bool notifyJs = true, bool notifyCortex = true)
        {
            int ctrlInt = isCtrlPress ? 1 : 0;
            int altInt = isAltPress ? 1 : 0;
            int shiftInt = isShiftPress ? 1 : 0;
            // Builds the stored form: key 65 with Ctrl only gives "65,1,0,0", which is compared
            // below with the text of every ShortcutKeyConfig property.
            string keyString = string.Format("{0},{1},{2},{3}", keyValue, isCtrlPress ? 1 : 0, isAltPress ? 1 : 0, isShiftPress ? 1 : 0);
            int resultCode = -1;


            // Scans every public instance property by its string value, so the first property
            // whose value equals keyString counts as the current owner of the combination.
            System.Reflection.PropertyInfo[] pis = FPSConfigManager.AllConfig.ShortcutKeyConfig.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            System.Reflection.PropertyInfo propertyInfo = pis.FirstOrDefault<System.Reflection.PropertyInfo>(m =>
                {
                    object o = m.GetValue(FPSConfigManager.AllConfig.ShortcutKeyConfig);
                    if (o != null && o.ToString() == keyString)
                        return true;
                    else
                        return false;
                });
            // A combination with no key and no modifiers ("0,0,0,0") clears a hotkey. It skips the
            // owner check, so several actions may be cleared at once.
            bool isNone = keyValue == 0 && ctrlInt == 0 && altInt == 0 && shiftInt == 0;

            if (!isNone && propertyInfo != null)
            {
                // Nothing is written here. The result is true only when the owning property is the
                // one that belongs to the requested type.
                return IsSameKey(propertyInfo.Name, type);
            }
            else
            {
                uint keyValueNew = (uint)keyValue;
                // Modifiers pressed without a key are sent to the native layer as 65535. The
                // stored string keeps 0 as the key.
                if (!isNone && keyValue == 0)
                {
                    keyValueNew = 65535;
                }
                // Each case saves the string to the config first and then registers the code
                // natively. A native result of 0 means success.
                switch (type)
                {
                    case HotkeyType.Screenshot:
                        FPSConfigManager.SetScreenshotHotkey(keyString, notifyJs, notifyCortex);
                        resultCode = FPSManagerWrapper.SetScreenshotHotkeyEx(keyValueNew, ctrlInt, altInt, shiftInt);
                        break;
                    case HotkeyType.VideoCapture:
                        FPSConfigManager.SetVideoCaptureHotKey(keyString, notifyJs, notifyCortex);
                        resultCode = FPSManagerWrapper.SetRecordingHotkeyEx(keyValueNew, ctrlInt, altInt, shiftInt);
                        break;
                    case HotkeyType.ClickableOverlay:
                        FPSConfigManager.SetClickableOverlayHotkey(keyString, notifyJs, notifyCortex);
                        resultCode = FPSManagerWrapper.SetClickableOverlayHotkeyEx(keyValueNew, ctrlInt, altInt, shiftInt);
                        break;
                    case HotkeyType.Mic:
                        FPSConfigManager.SetMuteMicHotkey(keyString, notifyJs, notifyCortex);
                        resultCode = FPSManagerWrapper.SetMuteMicHotkeyEx(keyValueNew, ctrlInt, altInt, shiftInt);
                        break;
                    case HotkeyType.SystemAudio:
                        FPSConfigManager.SetMuteSystemAudioHotkey(keyString, notifyJs, notifyCortex);
                        resultCode = FPSManagerWrapper.SetMuteSystemAudioHotkeyEx(keyValueNew, ctrlInt, altInt, shiftInt);
                        break;
                    case HotkeyType.PushToTalk:
                        FPSConfigManager.SetPushToTalkHotkey(keyString, notifyJs, notifyCortex);
                        resultCode = FPSManagerWrapper.SetPushToTalkHotkeyEx(keyValueNew, ctrlInt, altInt, shiftInt);
                        break;
                    case HotkeyType.Annotation:
                        FPSConfigManager.SetShowHideAnnotationHotkey(keyString, notifyJs, notifyCortex);
                        resultCode = FPSManagerWrapper.SetShowHideAnnotationHotkeyEx(keyValueNew, ctrlInt, altInt, shiftInt);
                        break;
                    case HotkeyType.FPS:
                        FPSConfigManager.SetShowHideFpsHotkey(keyString, notifyJs, notifyCortex);
                        resultCode = FPSManagerWrapper.SetShowHideFpsHotkeyEx(keyValueNew, ctrlInt, altInt, shiftInt);
                        break;
                    case HotkeyType.Overlay:
                        FPSConfigManager.SetShowHideOverlayHotkey(keyString, notifyJs, notifyCortex);
                        resultCode = FPSManagerWrapper.SetShowHideOverlayHotkeyEx(keyValueNew, ctrlInt, altInt, shiftInt);
                        break;
                    case HotkeyType.Chat:
                        FPSConfigManager.SetShowHideTwitchChatHotkey(keyString, notifyJs, notifyCortex);
                        resultCode = FPSManagerWrapper.SetShowHideTwitchChatHotkeyEx(keyValueNew, ctrlInt, altInt, shiftInt);
                        break;
                    case HotkeyType.Streaming:
                        FPSConfigManager.SetStartStopStreamHotkey(keyString, notifyJs, notifyCortex);
                        resultCode = FPSManagerWrapper.SetStreamingHotkeyEx(keyValueNew, ctrlInt, altInt, shiftInt);
                        break;
                    case HotkeyType.Webcam:
                        FPSConfigManager.SetShowHideWebcamHotkey(keyString, notifyJs, notifyCortex);
                        resultCode = FPSManagerWrapper.SetShowHideWebcamHotkeyEx(keyValueNew, ctrlInt, altInt, shiftInt);
                        break;
                    case HotkeyType.Commercial:
                        FPSConfigManager.SetShowHideTwitchCommercialHotkey(keyString, notifyJs, notifyCortex);
                        resultCode = FPSManagerWrapper.SetShowHideTwitchCommercialHotkeyEx(keyValueNew, ctrlInt, altInt, shiftInt);
                        break;
                    case HotkeyType.BRB:
                        FPSConfigManager.SetShowHideBRBHotkeyEx(keyString, notifyJs, notifyCortex);
                        resultCode = FPSManagerWrapper.SetShowHideBRBHotkeyEx(keyValueNew, ctrlInt, altInt, shiftInt);
                        break;
                    default:
                        // An unhandled type leaves resultCode at -1, so the method returns false.
                        break;
                }
                return resultCode == 0;
            }



        }

        /// <summary>
        /// Maps config property names to hotkey types. It returns true only when the given name is
        /// listed for exactly the given type, so a combination owned by any other property yields
        /// false.
        /// </summary>
        private bool IsSameKey(string name, HotkeyType type)
        {


            List<Tuple<string, HotkeyType>> tuples = new List<Tuple<string, HotkeyType>>();

            tuples.Add(new Tuple<string, HotkeyType>("ClickableOverlayHotkey", HotkeyType.ClickableOverlay));
            tuples.Add(new Tuple<string, HotkeyType>("MuteMicHotkey", HotkeyType.Mic));
            tuples.Add(new Tuple<string, HotkeyType>("MuteSystemAudioHotkey", HotkeyType.SystemAudio));
            tuples.Add(new Tuple<string, HotkeyType>("PushToTalkHotkey", HotkeyType.PushToTalk));
            tuples.Add(new Tuple<string, HotkeyType>("ShowHideAnnotationHotkey", HotkeyType.Annotation));
            tuples.Add(new Tuple<string, HotkeyType>("ShowHideFpsHotkey", HotkeyType.FPS));
            tuples.Add(new Tuple<string, HotkeyType>("ShowHideOverlayHotkey", HotkeyType.Overlay));
            tuples.Add(new Tuple<string, HotkeyType>("ShowHideTwitchChatHotkey", HotkeyType.Chat));
            tuples.Add(new Tuple<string, HotkeyType>("ShowHideTwitchCommercialHotkey", HotkeyType.Commercial));
            tuples.Add(new Tuple<string, HotkeyType>("ShowHideWebcamHotkey", HotkeyType.Webcam));
            tuples.Add(new Tuple<string, HotkeyType>("ScreenshotHotkey", HotkeyType.Screenshot));
            tuples.Add(new Tuple<string, HotkeyType>("VideoCaptureHotKey", HotkeyType.VideoCapture));
            tuples.Add(new Tuple<string, HotkeyType>("StartStopStreamHotkey", HotkeyType.Streaming));
            tuples.Add(new Tuple<string, HotkeyType>("ShowHideBRBHotkey", HotkeyType.BRB));

            foreach (var item in tuples)
            {
                if (item.Item1 == name && item.Item2 == type)
                    return true;
            }
            return false;
        }

        public async Task SetIsShowFPSAsync(bool isShow, bool notifyJs = true, bool notifyCortex = true)
        {
            await FPSConfigManager.SetIsShowFPSAsync(isShow, notifyJs, notifyCortex);
        }

        /// <summary>
        /// Passes the colour string straight to the config, which also notifies listeners.
        /// </summary>
        public void SetFPSColor(string color, bool notifyJs = true, bool notifyCortex = true)
        {
            FPSConfigManager.SetFPSColor(color, notifyJs, notifyCortex);
        }
    }
}
