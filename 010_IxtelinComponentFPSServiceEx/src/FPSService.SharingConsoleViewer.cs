using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Component.FPSServiceEx.Native;
using Ixtelin.Component.FPSServiceEx.StreamingWrappers;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.Community;
using Ixtelin.Evnelia.Model.FPS;

namespace Ixtelin.Component.FPSServiceEx
{
    public partial class FPSService : Ixtelin.Evnelia.Model.IFPSService
    {
        static readonly object locker = new object();
        static FPSService instance = null;

        internal RecordFiles GetRecordFilesAsync(string gameName, FileParameter parameter)
        {
            if (String.IsNullOrEmpty(gameName)) return null;

            var files = _gamecastMedias.GetRecordingFiles(gameName, parameter.Type);

            if (files == null || files.Count() == 0) { return null; }

            var ps = files.OrderByDescending(m => m.CreationTime).ToList();

            var result = new RecordFiles();
            result.MediaTypes = parameter.Type;
            result.TotalCount = files.Count();

            var startIndex = parameter.PageIndex * parameter.PageSize;
            var endIndex = startIndex + parameter.PageSize;

            int index;

            for (index = startIndex; index < endIndex; index++)
            {
                if (index >= ps.Count) { break; }

                var item = ps[index];

                result.DirectoryPath = item.DirectoryPath + "\\";
                if (result.FileNames == null) result.FileNames = new List<string>();
                var extension = Path.GetExtension(item.FullPath);
                var s = String.Format("{0}{1}", item.Name, extension);
                result.FileNames.Add(s);
            }

            return result;
        }

        internal async Task<bool> CheckSharePlatformTokenAsync(SharePlatform platform)
        {
            var isTokenExpired = false;

            switch (platform)
            {
                case SharePlatform.Facebook:
                    isTokenExpired = await _gamecastMedias.IsFacebookTokenTimeout();
                    break;
                case SharePlatform.Youtube:
                    isTokenExpired = await _gamecastMedias.IsYoutubeTokenTimeout();
                    break;
                case SharePlatform.Twitter:
                    isTokenExpired = await _gamecastMedias.IsTwitterTokenTimeout();
                    break;
            }

            return isTokenExpired;
        }

        internal async Task<Uri> GetSharePlatformLoginUrlAsync(SharePlatform platform)
        {
            Uri url = null;

            switch (platform)
            {
                case SharePlatform.Facebook:
                    url = this._gamecastMedias.GetFacebookLoginUri();
                    break;
                case SharePlatform.Youtube:
                    url = this._gamecastMedias.GetYoutubeLoginUri();
                    break;
                case SharePlatform.Twitter:
                    url = await this._gamecastMedias.GetTwitterLoginUri();
                    break;
            }


#if DEBUG
                        Debug.WriteLine("GetSharePlatformLoginUrlAsync:" + url);
#endif

            return url;
        }

        internal async Task<AuthResults> SetSharePlatformTokenAsync(SharePlatformLoginUrl token)
        {
            if (token == null) return AuthResults.Failed;

            AuthResults result = AuthResults.Failed;

            switch (token.Platform)
            {
                case SharePlatform.Facebook:
                    result = this._gamecastMedias.SetFacebookToken(new Uri(token.Url));
                    break;
                case SharePlatform.Youtube:
                    result = this._gamecastMedias.SetYoutubeToken(new Uri(token.Url), token.Title);
                    break;
                case SharePlatform.Twitter:
                    result = await this._gamecastMedias.SetTwitterToken(new Uri(token.Url));
                    break;
            }

            return result;
        }

        internal async Task<Tuple<bool, Uri>> ShareMediaAsync(ShareMediaItem item)
        {
            if (item == null) return new Tuple<bool, Uri>(false, null);

            var result = false;

            try
            {
                switch (item.Platform)
                {
                    case SharePlatform.Facebook:
                        bool isTokenExpired = await _gamecastMedias.IsFacebookTokenTimeout();
                        if (!isTokenExpired)
                        {
                            var url = await GetSharePlatformLoginUrlAsync(item.Platform);
                            return new Tuple<bool, Uri>(false, url);
                        }
                        if (item.FileType == ShareFileType.Text)
                        {
                            var shareResult = await _gamecastMedias.ShareTextToFaceBox(item.Descrption);
                            result = shareResult ?? false;
                            if (shareResult.HasValue && !shareResult.Value)
                            {
                                var url = await GetSharePlatformLoginUrlAsync(item.Platform);
                                return new Tuple<bool, Uri>(false, url);
                            }
                        }
                        else
                        {
                            result = _gamecastMedias.ShareMediaToFaceBook(item.FileName, item.FullPath, item.Title, item.Descrption
                                , item.FileType == ShareFileType.Capture ? ShareCommandType.Capture : ShareCommandType.Recording);
                        }
                        break;
                    case SharePlatform.Youtube:
                        {
                            bool isTokenExpired2 = await _gamecastMedias.IsYoutubeTokenTimeout();
                            if (!isTokenExpired2)
                            {
                                var url = await GetSharePlatformLoginUrlAsync(item.Platform);
                                return new Tuple<bool, Uri>(false, url);
                            }
                            result = _gamecastMedias.ShareMediaToYouTube(item.FileName, item.FullPath, item.Title, item.Descrption);
                        }
                        break;
                    case SharePlatform.Twitter:
                        {
                            bool isTokenExpired3 = await _gamecastMedias.IsTwitterTokenTimeout();
                            if (!isTokenExpired3)
                            {
                                var url = await GetSharePlatformLoginUrlAsync(SharePlatform.Twitter);
                                return new Tuple<bool, Uri>(false, url);
                            }
                            if (item.FileType == ShareFileType.Text)
                            {
                                result = await _gamecastMedias.ShareTextToTwitter(item.Descrption);
                                if (!result)
                                {
                                    var url = await GetSharePlatformLoginUrlAsync(item.Platform);
                                    return new Tuple<bool, Uri>(false, url);
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                PrintLog(string.Format("ShareMediaAsync Exception:{0}", ex.Message));
                return new Tuple<bool, Uri>(false, null);
            }


            return new Tuple<bool, Uri>(result, null);
        }

        internal void ShowUpgradeToPro()
        {
            var activationInfo = this._activationInfoService.GetActivationInfo();

            if (activationInfo.IsProSuspended)
            {
                this._gamecastMedias.ShowReactiveInfo();
                return;
            }

            if (!activationInfo.IsPro)
            {
                this._gamecastMedias.ShowUpgradToPro();
            }
        }

        internal async Task<GameCasterGlobalObject> SetGameActivateState(bool isActivate, int pid)
        {
            var config = FPSConfigManager.AllConfig.CommonConfig;

            this.lastGameActivateState = isActivate;
            this.lastGamePid = pid;

            if (isActivate)
            {
                this.lastGame = await XSplitGameCasterEx.Instance.GetXsplitGame(pid);


                this.global.CustomSetting = config.CustomSetting;
                this.global.IsInGameEnable = true;

                XsplitGame game = this.lastGame;

                if (game == null || game.handle == null)
                {
                    if (pid > 0)
                    {
                        game = await XSplitGameCasterEx.Instance.CheckGameHandle(pid.ToString());
                    }
                }

                if (game == null)
                {
#if DEBUG
                    Debug.WriteLine("SetGameActivateState game null return");
#endif
                    return null;
                }

                if ((this.IsStreaming || this.IsRecording) && !config.AllowGameSwitching)
                {
                    bool isGameChanged = false;

                    if (this.lastRecordingStreamingGame != null)
                    {
                        isGameChanged = this.lastRecordingStreamingGame.wndname != game.wndname;
                    }

                    if (isGameChanged)
                    {
                        this.global.IsInGameEnable = false;
                        return this.global;
                    }
                }

                SetStreamAndRecordInfoTipStatus(!isActivate);

                if (game.handle != null)
                {
                    XSplitGameCasterEx.Instance.GeneralCustomId(game);
                }

                if (pid == XSplitGameCasterEx.Instance.ConsoleViewPid)
                {
                    if (game != null)
                    {
                        await Instance.NotifyConsoleViewer("ChangeTitle", GetStreamingGame(game.wndname));
                    }

                    if (IsRecording || IsStreaming)
                    {
                        string deviceName = FPSConfigManager.AllConfig.ConsoleViewerConfig.DeviceDescription;
                        bool exist = await CheckWhetherVideoCardExisted(deviceName);

                        if (exist && !this.global.IsBRBMode)
                        {
                            await XSplitGameCasterEx.Instance.ShowHideBRB(false);
                        }

                        if (IsRecording)
                            this.UpdateRecordSimbaLED(lastRecordingStatus);
                        else if (IsStreaming)
                            this.UpdateStreamSimbaLED(lastStreamingStatus);
                    }
                    else if (!this.global.IsBRBMode)
                    {
                        await XSplitGameCasterEx.Instance.ShowHideBRB(false);
                    }
                }
                else
                {
                    if (!this.global.IsBRBMode)
                    {
                        await XSplitGameCasterEx.Instance.ShowHideBRB(false);
                    }
                }

                if (game != null)
                {
                    var gameInfo = new GameTitleInfo
                    {
                        GameName = this.GetStreamingGame(game.wndname),
                        Status = GetStreamingStatus(game.wndname),
                        SourceGameName = game.wndname,
                        IsConsoleViewer = game.pid == XSplitGameCasterEx.Instance.ConsoleViewPid.ToString()
                    };

                    var isUpdateGameNameOk = await this.UpdateCurrentGameNameToServer(gameInfo);

                    if (isUpdateGameNameOk)
                    {
                        this.LastGameTitleInfo = gameInfo;
                    }
                }

#if DEBUG
                Debug.WriteLine("LastGameTitleInfo: " + (this.LastGameTitleInfo == null ? "null" : this.LastGameTitleInfo.GameName));
#endif

                this.global.FPSConfig = FPSConfigManager.AllConfig.FPSConfig;
                this.global.GameTitleInfo = this.LastGameTitleInfo == null ? new GameTitleInfo() : this.LastGameTitleInfo;
                this.global.WatermarkPosition = config.WatermarkPosition;
                this.global.ActivationData = await GetActivationInfo();

                return this.global;
            }
            else
            {
                XSplitGameCasterEx.Instance.StopCheckGameList();

                SetStreamAndRecordInfoTipStatus(!isActivate);

                if (config.IsShowBRB && pid != XSplitGameCasterEx.Instance.ConsoleViewPid)
                {
                    await XSplitGameCasterEx.Instance.ShowHideBRB(true);
                }
            }

            return null;
        }

        internal async Task<bool> UpdateCurrentGameNameToServer(GameTitleInfo gameInfo, bool notifyJs = false)
        {
            if (gameInfo == null || gameInfo.SourceGameName == null || string.IsNullOrEmpty(gameInfo.SourceGameName)) return false;

            var oldGameName = this.LastGameTitleInfo == null ? null : this.LastGameTitleInfo.GameName;

            var currentGameName = gameInfo.GameName;

            var isGameChanged = oldGameName != currentGameName && currentGameName != null;

            if (isGameChanged)
            {
                this.RaiseGameChanged(currentGameName);
            }

            if (this.IsStreaming)
            {
                var wrapper = this.GetSelectedAccountStreamingWrapper();

                if (wrapper != null)
                {
                    wrapper.SetTitleAsync(gameInfo);
                }
            }

            if (notifyJs)
            {
                await this.NotifyCurrentGameTitleInfo();
            }

            return true;
        }

        internal async Task NotifyCurrentGameTitleInfo()
        {
            await FPSManagerWrapper.NotifyInGameAsync("ResponseApiResult", new ApiResult<object>()
            {
                ApiName = "GetSetStreamingTitle",
                IsOk = true,
                Result = this.LastGameTitleInfo
            });
        }

        internal async Task SendAudioToStreamOnlyAsync(bool isEnable)
        {
            if (isEnable)
            {
                var speakers = await cacheManager.GetCacheDataAsync<List<Speaker>>(cacheSpeakerListID);

                if (speakers == null || speakers.Count == 0)
                {
                    speakers = await this.GetSpeakerAsync();
                }

                Speaker spk = speakers.FirstOrDefault(m => m.Name.ToLower().Contains(@"ixtelin  stream  audio  renderer"));

                if (spk != null)
                {
                    await XSplitGameCasterEx.Instance.SetAudioToStreamOnlySpeakerAsync(spk);
                }
                else
                {
                    var p = new System.Diagnostics.Process();

                    p.StartInfo.UseShellExecute = false;

                    if (System.Environment.OSVersion.Version.Major == 6
                        && System.Environment.OSVersion.Version.Minor == 1
                        && Environment.Is64BitOperatingSystem)
                        p.StartInfo.FileName = "rzinstvad64_win7.EXE";
                    else if (System.Environment.OSVersion.Version.Major == 10)
                        p.StartInfo.FileName = System.Environment.Is64BitOperatingSystem ? "rzinstvad64_win10.EXE" : "rzinstvad32_win10.EXE";
                    else
                        p.StartInfo.FileName = System.Environment.Is64BitOperatingSystem ? "rzinstvad64.EXE" : "rzinstvad32.EXE";


                    p.StartInfo.CreateNoWindow = true;
                    p.Start();
                    p.WaitForExit(10000);
                    p.Dispose();

                    speakers = await this.GetSpeakerAsync();
                    spk = speakers.FirstOrDefault(m => m.Name.ToLower().Contains(@"ixtelin  stream  audio  renderer"));
                    if (spk != null)
                    {
                        await this.NotifyConsoleViewer("IxtelinAudioInstalled");
                        await XSplitGameCasterEx.Instance.SetAudioToStreamOnlySpeakerAsync(spk);
                    }


                }
            }

            FPSConfigManager.SendAudioToStreamOnly(isEnable, false, false);
            await XSplitGameCasterEx.Instance.SendAudioToStreamOnlyMainAsync(isEnable);
        }

        public async Task CloseConsoleViewerAsync(bool notifyViewer = true)
        {
            FPSConfigManager.AllConfig.ConsoleViewerConfig.DeviceDescription = null;
            FPSConfigManager.AllConfig.ConsoleViewerConfig.Device = null;
            XSplitGameCasterEx.Instance.ConsoleViewPid = -1;
            lastVideoCardDevice = null;

            if (notifyViewer && this.windowMessageHelper != null)
                await this.windowMessageHelper.SendMessageByProcessAsync(gameCasterViewerExe, "Close");

            await DestroyMessageBridge();
        }

        public async Task OpenConsoleViewer(string inputType)
        {
            Debug.WriteLine(String.Format("OpenConsoleViewer0 {0}", inputType));

            if (string.IsNullOrEmpty(inputType)) { Debug.WriteLine("OpenConsoleViewer1"); return; }

            var isOpening = false;
            try
            {
                var existProcess = System.Diagnostics.Process.GetProcessesByName(gameCasterViewerExe);
                if (existProcess != null && existProcess.Length > 0)
                {
                    if (this.windowMessageHelper != null)
                        await this.windowMessageHelper.SendMessageByProcessAsync(gameCasterViewerExe, "ActivateWindow");

                    Debug.WriteLine("OpenConsoleViewer2");
                    return;
                }


                await CloseConsoleViewerAsync();

                if (this.windowMessageHelper == null)
                {
                    await this.CreateMessageBridge();
                }

                if (IsOpeningConsoleWindow || !cortexHwnd.HasValue)
                {
                    Debug.WriteLine(String.Format("OpenConsoleViewer3 {0} {1}", this.IsOpeningConsoleWindow, this.cortexHwnd));
                    return;
                }

                System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.AppStarting;

                IsOpeningConsoleWindow = isOpening = true;

                var boxes = await GetVideoCards();

                if (boxes == null || boxes.Count == 0)
                {
                    lastVideoCardDevice = FPSConfigManager.AllConfig.ConsoleViewerConfig.Device = "dummy";
                }
                else
                {
                    FPSConfigManager.AllConfig.ConsoleViewerConfig.DeviceDescription = boxes[0].Value;
                    FPSConfigManager.AllConfig.ConsoleViewerConfig.Device = boxes[0].Key;
                    FPSConfigManager.AllConfig.ConsoleViewerConfig.Input = inputType;
                    lastVideoCardDevice = boxes[0].Value;
                }

                await Task.Run(() =>
                {
                    var jsonString = JsonHelper.JsonSerialize(FPSConfigManager.AllConfig.ConsoleViewerConfig);
                    jsonString = Uri.EscapeDataString(jsonString);
                    var proc = new System.Diagnostics.Process();
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.FileName = gameCasterViewerExe + ".exe";
                    proc.StartInfo.Arguments = String.Format("{0} {1}", this.cortexHwnd.ToString(), jsonString);
                    proc.StartInfo.CreateNoWindow = true;
                    proc.Start();

                    XSplitGameCasterEx.Instance.ConsoleViewPid = proc.Id;
                    proc.Dispose();
                });

                Debug.WriteLine("OpenConsoleViewer4");
            }
            catch (Exception ex)
            {
                Console.WriteLine(@"OpenConsoleViewer Ex:" + ex.Message);
            }
            finally
            {
                if (isOpening)
                {
                    this.IsOpeningConsoleWindow = false;
                    System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
                }
            }
        }

        public async Task<List<Webcam>> GetVideoCards()
        {
            var boxes = await XSplitGameCasterEx.Instance.GetVideoCards() as List<Webcam>;

            return boxes;
        }

        #region Communicate with GameCasterViewer

        private async Task CreateMessageBridge()
        {
            await this.DestroyMessageBridge();

            windowMessageHelper = new WindowMessageHelper();
            cortexHwnd = windowMessageHelper.SetHandle(System.Windows.Application.Current.MainWindow);
            windowMessageHelper.MessageReceived += WindowMessageHelper_MessageReceived;
            Console.WriteLine(@"GameCaster Pipe connected {0}.", DateTime.Now);
        }

        void WindowMessageHelper_MessageReceived(object sender, PipeData e)
        {
            Debug.WriteLine(String.Format("WindowMessageHelper_MessageReceived {0} {1}", e?.Type, e?.DataInfo));

            if (e == null || e.DataInfo == null) { return; }

            ResolveJsCall(0, e.Type, e.DataInfo, ResolveHandleType.ConsoleViewerToCortex);
        }

        private Task DestroyMessageBridge()
        {
            return Task.Run(() =>
            {
                if (windowMessageHelper != null)
                {
                    windowMessageHelper.MessageReceived -= this.WindowMessageHelper_MessageReceived;
                    windowMessageHelper.Cleanup();
                }

                windowMessageHelper = null;
            });
        }

        internal Task GotoDesktop()
        {
            return Task.Run(()=>
            {
                try
                {
                    var result = FPSManagerWrapper.GotoDesktopEx();
                }
                catch (Exception ex)
                {
                    Instance.PrintLog(@"GotoDesktopEx Ex:" + ex);
                }
            });
        }
        #endregion
    }
}
