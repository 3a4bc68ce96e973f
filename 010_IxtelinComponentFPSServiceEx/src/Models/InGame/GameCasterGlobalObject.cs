/*
 * Bundles the in-game enable flag, the IsBRBMode flag, game title info, FPS config, watermark
 * position, activation data and a free-form custom setting string into one object.
 */
namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    internal class GameCasterGlobalObject
    {
        public bool IsInGameEnable { get; set; }

        public bool IsBRBMode { get; set; }

        public GameTitleInfo GameTitleInfo { get; set; }

        public FPSConfig FPSConfig { get; set; }

        public WatermarkPosition WatermarkPosition { get; set; }

        public Evnelia.Model.ActivationData ActivationData { get; set; }

        public string CustomSetting { get; set; }
    }


    /// <summary>
    /// Describes the current game by its name and status, the source game name, whether it comes
    /// from the console viewer, and an action type.
    /// </summary>
    public class GameTitleInfo
    {
        public string GameName { get; set; }

        public string Status { get; set; }

        public string SourceGameName { get; set; }

        public bool IsConsoleViewer { get; set; }

        public ActionType ActionType { get; set; }

    }

}
