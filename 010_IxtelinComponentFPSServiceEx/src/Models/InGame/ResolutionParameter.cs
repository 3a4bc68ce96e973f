/*
 * Pairs an action type with the video resolution to apply.
 */
using System;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    class ResolutionParameter
    {
        public ActionType Type { get; set; }
        public Evnelia.Model.FPS.Resolution Resolution { get; set; }
    }
}
