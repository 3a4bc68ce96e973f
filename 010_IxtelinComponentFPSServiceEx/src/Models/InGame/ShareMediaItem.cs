/*
 * Describes one media file to share: the target platform, the file name and full path, a title,
 * Descrption text and the file type.
 */
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    class ShareMediaItem
    {
        public Evnelia.Model.FPS.SharePlatform Platform { get; set; }

        public string FileName { get; set; }

        public string FullPath { get; set; }
        public string Title { get; set; }
        public string Descrption { get; set; }

        public Evnelia.Model.FPS.ShareFileType FileType { get; set; }

    }
}
