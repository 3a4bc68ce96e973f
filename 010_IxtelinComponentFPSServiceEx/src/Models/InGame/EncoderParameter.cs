/*
 * Pairs an action type with the name of the encoder to use.
 */
using System;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    class EncoderParameter
    {
        public ActionType Type { get; set; }
        public string EncoderName { get; set; }


    }
}
