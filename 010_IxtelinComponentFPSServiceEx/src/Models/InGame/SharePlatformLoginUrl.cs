/*
 * Pairs a sharing platform with a login URL and a title.
 */
namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    class SharePlatformLoginUrl
    {
        public Evnelia.Model.FPS.SharePlatform Platform { get; set; }

        public string Url { get; set; }

        public string Title { get; set; }

    }

}
