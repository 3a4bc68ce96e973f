/*
 * Pairs a sharing platform with its login URL.
 */
namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    class ShareLoginUrl
    {
        public Evnelia.Model.FPS.SharePlatform Platform { get; set; }

        public string Url { get; set; }


    }
}
