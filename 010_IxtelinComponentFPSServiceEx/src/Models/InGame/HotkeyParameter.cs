/*
 * Pairs a hotkey type with its key, which is stored as a string.
 */
using System;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    class HotkeyParameter 
    {
        public HotkeyType Type { get; set; }


        public string Key { get; set; }


    }
}
