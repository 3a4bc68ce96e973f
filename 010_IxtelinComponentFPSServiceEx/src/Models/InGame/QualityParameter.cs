/*
 * Pairs an action type with the quality level to apply.
 */
using System;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    class QualityParameter
    {
        public ActionType Type { get; set; }
        public Evnelia.Model.FPS.Quality Quality { get; set; }
    }
}
