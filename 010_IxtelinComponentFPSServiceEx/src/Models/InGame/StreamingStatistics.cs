/*
 * Holds two frame counters, Frmdropped and Frmcoded, as ints.
 */
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    class StreamingStatistics
    {
        public int Frmdropped { get; set; }

        public int Frmcoded { get; set; }
    }
}
