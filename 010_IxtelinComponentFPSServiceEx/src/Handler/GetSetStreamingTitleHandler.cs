/*
 * Answers a title request for the streaming session of game process pid. It looks up that
 * process's XSplit game record and reads a GameTitleInfo from the JSON, then does one of three
 * things: returns the service's last title, resets the title to the game window name first, or
 * stores a title sent by the caller. A null game or null parsed info yields null, and every other
 * path returns the title info in a successful result.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class GetSetStreamingTitleHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "GetSetStreamingTitle";
            }
        }

        /// <summary>
        /// Both lookups run before the null check, so the game lookup is awaited even when the
        /// parsed info is null.
        /// </summary>
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var xsplitGame = await XSplitGameCasterEx.Instance.GetXsplitGame(pid);
            var info = JsonHelper.JsonDeserialize<GameTitleInfo>(json);
            if (info == null || xsplitGame == null) return null;
            switch (info.ActionType)
            {
                case ActionType.Get:
                case ActionType.Reset://重置到游戏标题
                    {
                        // Reset stores the window name as both game name and status, then
                        // continues into the Get path so the reply shows the newly stored title.
                        if (info.ActionType == ActionType.Reset)
                        {
                            GameTitleInfo titleInfo = new GameTitleInfo()
                            {
                                GameName = xsplitGame.wndname,
                                Status = xsplitGame.wndname
                            };
                            await FPSService.Instance.SetStreamingTitle(xsplitGame.wndname, titleInfo);
                        }
                        // The request's own fields are replaced by whatever LastGameTitleInfo
                        // holds.
                        info = FPSService.Instance.LastGameTitleInfo;
                    }
                    break;
                case ActionType.Set:
                    {
                        await FPSService.Instance.SetStreamingTitle(xsplitGame.wndname, info);
                        // Only the process tracked as the console view also sends a ChangeTitle
                        // notification carrying the new game name.
                        if (pid == XSplitGameCasterEx.Instance.ConsoleViewPid)
                        { 
                            await FPSService.Instance.NotifyConsoleViewer("ChangeTitle", info.GameName);
                        }
                    }
                    break;
            }
            return new HandleResult(true, info);
        }
    }
}
