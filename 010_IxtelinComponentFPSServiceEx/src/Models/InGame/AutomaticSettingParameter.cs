/*
 * Pairs an action type with a flag that turns automatic settings on or off.
 */
using System;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    class AutomaticSettingParameter
    {
        public ActionType Type { get; set; }
        public bool IsAutomatic { get; set; }
    }
}
