/*
 * Pairs an action type with a frame-rate value, and no range is checked.
 */
using System;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    class FPSParameter
    {
        public ActionType Type { get; set; }
        public int FPS { get; set; }
    }
}
