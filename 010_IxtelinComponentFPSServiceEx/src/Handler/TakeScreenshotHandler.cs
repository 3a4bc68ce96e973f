/*
 * Exposes two handlers. One returns the cached encoder list. The other takes a screenshot of the
 * calling process's game in either full-screen or windowed mode. CaptureScreenHandler manages
 * IsBusy itself instead of using BaseHandler. After a successful capture the flag stays set until
 * the completion callback has sent the ScreenshotTaken notification. On failure or an exception it
 * is cleared at once.
 */
using Ixtelin.Component.FPSServiceEx.Handler;
using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Component.FPSServiceEx.Native;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class GetEncoderListHandler : BaseHandler
    {
        public override string Command { get { return "GetEncoderList"; } }
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var result = await FPSService.Instance.GetCacheEncoderListAsync();
            return new HandleResult(true, result);
        }
    }
    
    [Export(typeof(IHandler))]
    class CaptureScreenHandler : IHandler
    {
        public bool IsBusy { get; set; }
        public string Command { get { return "CaptureScreen"; } }

        /// <summary>
        /// The game lookup runs before the busy check, so an unknown pid fails even while a capture
        /// is pending.
        /// </summary>
        public async Task<HandleResult> ExecuteAsync(int pid, string json)
        {
            var xsplitGameObj = await XSplitGameCasterEx.Instance.GetXsplitGame(pid);
            if (xsplitGameObj == null || string.IsNullOrEmpty(xsplitGameObj.wndname)) return new HandleResult(false, null);
            if(IsBusy) return new HandleResult(false, null);

            try
            {
                IsBusy = true;
                string gameName = FPSService.Instance.RemoveInvalidChars(xsplitGameObj.wndname);
                ScreenshotConfig screenshotConfig = FPSConfigManager.AllConfig.CaptureConfig.ScreenshotConfig;
                bool isOk = false;
                // If the mode is neither FullScreen nor Windowed, result stays Error and the
                // handler reports failure.
                CaptureResult result = CaptureResult.Error;
                if (screenshotConfig.Mode == ScreenshotMode.FullScreen)
                {
                    // Full-screen shots go straight to the per-game folder under the same
                    // timestamped naming as the region crop.
                    savePath = Path.Combine(screenshotConfig.SaveDirectory, gameName, string.Format("{0}.{1}", DateTime.Now.ToString("yyyy-MM-dd_HHmmssFFF", System.Globalization.CultureInfo.InvariantCulture), screenshotConfig.ImageType.ToString()));
                    result = await FPSService.Instance.CaptureImageAsync(savePath, xsplitGameObj, screenshotConfig.ImageType, SendFullScreenResult);
                }
                else if (screenshotConfig.Mode == ScreenshotMode.Windowed)
                {
                    // Windowed shots go to a temporary file with a GUID name. That path is the one
                    // the windowed notification reports.
                    savePath = Path.Combine(Path.GetTempPath(), string.Format("{0}.{1}", Guid.NewGuid().ToString(), screenshotConfig.ImageType.ToString()));
                    result = await FPSService.Instance.CaptureImageAsync(savePath, xsplitGameObj, screenshotConfig.ImageType, SendWindowedResult);
                }

                isOk = result == CaptureResult.Success;
                // On success the flag is left set, and SendFullScreenResult or SendWindowedResult
                // clears it after notifying.
                if (!isOk) IsBusy = false;
                return new HandleResult(isOk, result);
            }
            catch (Exception err)
            {
                Debug.WriteLine(string.Format("CaptureScreen Ex:{0}", err));
                IsBusy = false;
                return new HandleResult(false, CaptureResult.Error);
            }
        }

        /// <summary>
        /// Shared with the callbacks, which read it when they notify. While IsBusy stays set, a new
        /// capture cannot overwrite it before the notification goes out.
        /// </summary>
        string savePath = null;
        /// <summary>
        /// Passed to CaptureImageAsync as a parameterless callback. It clears IsBusy only after the
        /// notification has been sent.
        /// </summary>
        private async void SendFullScreenResult()
        {
            await FPSManagerWrapper.NotifyInGameAsync("ScreenshotTaken", new ScreenshotTaken() { FilePath = savePath, Mode = ScreenshotMode.FullScreen });
            IsBusy = false;
        }

        private async void SendWindowedResult()
        {
            await FPSManagerWrapper.NotifyInGameAsync("ScreenshotTaken", new ScreenshotTaken() { FilePath = savePath, Mode = ScreenshotMode.Windowed });
            IsBusy = false;
        }
    }
}
