/*
 * Reports the progress of sharing the file at FullPath as two 64-bit byte counts, plus a
 * completion flag and any error message.
 */
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    class ShareProcessInfo
    {
        public bool IsCompleted { get; set; }

        public string FullPath { get; set; }


        public long TotalBytes { get; set; }

        public long ProgressTotalBytes { get; set; }

        public string ErrorMessage { get; set; }

    }
}
