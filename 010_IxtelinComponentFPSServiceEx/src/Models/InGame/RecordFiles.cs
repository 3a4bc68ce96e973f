/*
 * Returns one page of recorded media: the folder, the file names found, their media type and a
 * total count.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    class RecordFiles
    {
        /// <summary>
        /// 录播视频文件夹
        /// </summary>
        public string DirectoryPath { get; set; }


        /// <summary>
        /// FileNames is not initialized here, so it may be null.
        /// </summary>
        public List<string> FileNames { get; set; }

        public Evnelia.Model.MediaTypes MediaTypes { get; set; }

        public int TotalCount { get; set; }

    }
}
