/*
 * Lists recording files for the calling process's game. The JSON payload is a FileParameter, and
 * the game name is taken from the window name after RemoveInvalidChars.
 */
using Ixtelin.Component.FPSServiceEx.Handler;
using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.Evnelia.Model;
using Ixtelin.Component.FPSServiceEx.Models.InGame;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class GetRecordingFilesHandler : BaseHandler
    {
        public override string Command { get { return "GetRecordingFiles"; } }
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var parameter = JsonHelper.JsonDeserialize<FileParameter>(json);
            var xsplitGame = await XSplitGameCasterEx.Instance.GetXsplitGame(pid);
            // Null, not a failed result, is returned for a payload that does not deserialize or a
            // pid with no game window.
            if (parameter == null || xsplitGame == null) return null;
            string gameName = FPSService.Instance.RemoveInvalidChars(xsplitGame.wndname);
            // GetRecordFilesAsync is not awaited here, so its return value goes into the result
            // exactly as it comes back.
            var result = FPSService.Instance.GetRecordFilesAsync(gameName, parameter);
            return new HandleResult(true, result);
        }
    }
}
