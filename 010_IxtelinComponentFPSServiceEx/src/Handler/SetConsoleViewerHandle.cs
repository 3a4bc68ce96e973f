/*
 * Records which windows and process the console viewer uses, then tells the in-game side about its
 * output window. The JSON is read as a dynamic object, so each member name is resolved at run
 * time. The stored values are kept on XSplitGameCasterEx.Instance for later use.
 */
using Ixtelin.Component.FPSServiceEx.Handler;
using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Component.FPSServiceEx.Native;
using System.Web.Script.Serialization;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetConsoleViewerHandle : BaseHandler
    {
        public override string Command { get { return "SetConsoleViewerHandle"; } }
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            HandleResult result = null;

            // Reading a member from a dynamic object goes through runtime binding, so a missing or
            // mistyped field fails only when this code runs.
            dynamic obj = JsonHelper.JsonDeserialize<object>(json);
            string WindowHandle = obj.WindowHandle;
            string outputWnd = obj.OutputWnd;
            XSplitGameCasterEx.Instance.ConsoleViewPid = obj.Pid;
            XSplitGameCasterEx.Instance.ConsoleViewPortHandle = obj.ViewPortWnd;
            XSplitGameCasterEx.Instance.ConsoleViewOutputWnd = outputWnd;

            // The message joins the two handles with a semicolon, for example "1234;5678" for
            // OutputWnd 1234 and WindowHandle 5678.
            await FPSManagerWrapper.NotifyInGameAsync("ConsoleViewOutputWnd", outputWnd + ";" + WindowHandle);
            await FPSService.Instance.SetConsoleViewerLanguage();
            // Always null, even after both notifications succeed.
            return result;
        }
    }
}
