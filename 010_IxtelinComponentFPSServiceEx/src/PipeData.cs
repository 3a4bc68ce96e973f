/*
 * Holds one received message: a type tag and its optional unescaped JSON payload.
 */
using Ixtelin.Component.FPSServiceEx;
using System;
using System.Windows;
using System.Windows.Interop;


namespace Ixtelin.Component.FPSServiceEx
{
    public class PipeData
    {
        public string Type { get; set; }
        public string DataInfo { get; set; }
    }
}
