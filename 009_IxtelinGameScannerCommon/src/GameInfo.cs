/*
 * Defines two data contracts with an empty XML namespace and fixed element names. GameInfo carries
 * a game's display name, entry GUID, id and launch exe, and GameLastPlayedInfo pairs one GameInfo
 * with a last-played time.
 */
using System;
using System.Runtime.Serialization;

namespace Ixtelin.GameScannerCommon
{
    [DataContract(Name = "GameInfo", Namespace = "")]
    public class GameInfo
    {
        [DataMember(Name = "INFO_DisplayName")]
        public string INFO_DisplayName { get; set; }

        [DataMember(Name = "INFO_EntryGUID")]
        public Guid INFO_EntryGUID { get; set;}

        [DataMember(Name = "INFO_GameID")]
        public string INFO_GameID { get; set; }

        [DataMember(Name = "INFO_LaunchExe")]
        public string INFO_LaunchExe { get; set; }
    }

    [DataContract(Name = "GameLastPlayedInfo", Namespace = "")]
    public class GameLastPlayedInfo
    {
        [DataMember(Name = "GameInfo")]
        public GameInfo GameInfo { get; set; }

        [DataMember(Name = "LastPlayedDateTime")]
        public DateTime LastPlayedDateTime { get; set; }

        /// <summary>
        /// DataContractSerializer does not run constructors when reading, so a deserialized
        /// instance lacking the GameInfo element keeps it null.
        /// </summary>
        public GameLastPlayedInfo()
        {
            this.GameInfo = new GameInfo();
            this.LastPlayedDateTime = new DateTime();
        }
    }
}
