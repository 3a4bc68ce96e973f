/*
 * Carries one game's identity fields plus user-set attributes as a data contract with an empty
 * namespace. The attributes are alias, favorite, overlay, hidden, hardware boost, working
 * directory, total played time, last interaction and launch parameters. The INFO_ element names
 * match those used by GameInfo.
 */
using System;
using System.Runtime.Serialization;

namespace Ixtelin.GameScannerCommon
{
    [DataContract(Name = "GameSettings", Namespace = "")]
    public class GameSettings
    {
        [DataMember(Name = "INFO_DisplayName")]
        public string INFO_DisplayName { get; set; }

        [DataMember(Name = "INFO_EntryGUID")]
        public Guid INFO_EntryGUID { get; set; }

        [DataMember(Name = "INFO_GameID")]
        public string INFO_GameID { get; set; }

        [DataMember(Name = "INFO_LaunchExe")]
        public string INFO_LaunchExe { get; set; }        

        [DataMember(Name = "ATT_DisplayAlias")]
        public string ATT_DisplayAlias { get; set; }

        /// <summary>
        /// Unset values read as type defaults: false for each flag, 0 for ATT_UserTotalPlayedTime
        /// and DateTime.MinValue for ATT_UserLastInteractTime.
        /// </summary>
        [DataMember(Name = "ATT_IsFavorite")]
        public bool ATT_IsFavorite { get; set; }

        [DataMember(Name = "ATT_IsOverlayON")]
        public bool ATT_IsOverlayON { get; set; }

        [DataMember(Name = "ATT_IsHidden")]
        public bool ATT_IsHidden { get; set; }

        [DataMember(Name = "ATT_IsHWBoostON")]
        public bool ATT_IsHWBoostON { get; set; }

        [DataMember(Name = "ATT_WorkingDirectory")]
        public string ATT_WorkingDirectory { get; set; }

        [DataMember(Name = "ATT_UserTotalPlayedTime")]
        public int ATT_UserTotalPlayedTime { get; set; }

        [DataMember(Name = "ATT_UserLastInteractTime")]
        public DateTime ATT_UserLastInteractTime { get; set; }

        [DataMember(Name = "ATT_UserLaunchParams")]
        public string ATT_UserLaunchParams { get; set; }
    }
}
