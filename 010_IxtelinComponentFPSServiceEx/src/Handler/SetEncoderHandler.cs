/*
 * Sets the recording or streaming encoder from an EncoderParameter in the JSON. The target is
 * chosen by Type, and the encoder name is passed along with two true flags. Every path returns
 * null, including a null parameter.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetEncoderHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SetEncoder"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            HandleResult result = null;
            var parameter = JsonHelper.JsonDeserialize<EncoderParameter>(json);
            if (parameter == null) return result;
            // Only Record and Stream act here; any other ActionType leaves both encoders as they
            // are.
            switch (parameter.Type)
            {
                case ActionType.Record:
                    // Awaiting means the encoder change has finished before the handler's task
                    // completes.
                    await FPSService.Instance.SetRecordingEncoderAsync(parameter.EncoderName, true, true);
                    break;
                case ActionType.Stream:
                    await FPSService.Instance.SetStreamingEncoderAsync(parameter.EncoderName, true, true);
                    break;
            }
            return result;

        }
    }
}
