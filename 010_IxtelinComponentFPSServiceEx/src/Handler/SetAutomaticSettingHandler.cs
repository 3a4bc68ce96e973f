/*
 * Switches the automatic setting on or off for either recording or streaming, chosen by the Type
 * of an AutomaticSettingParameter read from the JSON. Record and Stream return success, any other
 * type returns failure, and a null parameter returns null.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetAutomaticSettingHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetAutomaticSetting";
            }
        }

        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run(()=>
            {
                var parameter = JsonHelper.JsonDeserialize<AutomaticSettingParameter>(json);
                // A null parameter gets a null answer rather than a failure result.
                if (parameter == null) return null;
                // For example, Type Record with IsAutomatic true turns on automatic recording
                // settings. A type such as Get or Set falls past the switch to the failure result.
                switch (parameter.Type)
                {
                    case ActionType.Record:
                        FPSService.Instance.SetRecordingAutomaticSetting(parameter.IsAutomatic, true, true);
                        return new HandleResult(true, null);
                    case ActionType.Stream:
                        FPSService.Instance.SetStreamingAutomaticSetting(parameter.IsAutomatic, true, true);
                        return new HandleResult(true, null);
                }
                return new HandleResult(false, null);
            });

        }
    }
}
