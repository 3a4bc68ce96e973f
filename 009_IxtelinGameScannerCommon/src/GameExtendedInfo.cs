/*
 * Holds one game's catalogue metadata, payment flags, age ratings, device preferences and
 * play-time totals as a property bag that DataContractSerializer can write and read. Every
 * property is a public auto-property with no logic, so callers alone set and read the values.
 * Nested enums give the fixed choices for genre, payment, ratings, devices and DirectX.
 * Description and Browsable attributes supply captions for property-grid style views, while
 * DataMember names fix the serialized element names apart from the C# names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Ixtelin.GameScannerCommon
{
    /// <summary>
    /// An empty Namespace means the XML carries no namespace. No DataMember sets an Order, so
    /// DataContractSerializer writes members sorted by data member name rather than in declaration
    /// order, and reading expects that same order.
    /// </summary>
    [DataContract(Name = "GameExtendedInfo", Namespace = "")]
    public class GameExtendedInfo
    {
        /// <summary>
        /// These enums have no EnumMember or DataContract attributes, so DataContractSerializer
        /// writes member names; renaming a member changes the stored text and stops older data from
        /// reading. Values count from 0 in declaration order, so ACTION is the Genre of a new
        /// instance.
        /// </summary>
        public enum GameGenre_T
        {
            ACTION,
            ACTION_ADVENTURE,
            ADVENTURE,
            ROLE_PLAYING,
            SIMULATION,
            STRATEGY,
            MMO_ROLE_PLAYING,
            OTHER
        }

        /// <summary>
        /// PURCHASE_REQUIRED is value 0 and is therefore the PaymentModel of any instance where the
        /// property is never assigned.
        /// </summary>
        public enum PaymentModel_T
        {
            PURCHASE_REQUIRED,
            FREE_TO_PLAY,
            SUBSCRIPTION_REQUIRED,
        }

        /// <summary>
        /// UNKNOWN comes first, so an unset rating defaults to it rather than to a real rating; the
        /// other enums that start with UNKNOWN behave the same way.
        /// </summary>
        public enum RatingESRB_T
        {
            UNKNOWN,
            EARLY_CHILDHOOD,
            EVERYONE,
            EVERYONE_10,
            TEEN,
            MATURE,
            ADULTS_ONLY,
            RATING_PENDING
        }

        public enum RatingPEGIAge_T
        {
            UNKNOWN,
            THREE,
            SEVEN,
            TWELVE,
            SIXTEEN,
            EIGHTEEN,
        }

        /// <summary>
        /// Rating_PEGI_Desc takes one value of this enum, so it can store only a single descriptor.
        /// </summary>
        public enum RatingPEGIDesc_T
        {
            UNKNOWN,
            VIOLENCE,
            BAD_LANGUAGE,
            FEAR,
            SEX,
            DRUGS,
            GAMBLING,
            DISCRIMINATION,
            ONLINE
        }

        /// <summary>
        /// STEERING_WHEEL (3) and FLIGHT_STICK (4) have the same numbers here as in
        /// ControlDevices_T, but 1, 2 and 5 mean different things in each enum, so casting between
        /// them keeps only those two meanings.
        /// </summary>
        public enum SupportingDevices_T
        {
            UNKNOWN,
            X_INPUT,
            DIRECT_INPUT,
            STEERING_WHEEL,
            FLIGHT_STICK,
            R_INPUT,
        }

        /// <summary>
        /// Serves both the SuggestingDevices list and the single PreferControlDevice value.
        /// </summary>
        public enum ControlDevices_T
        {
            UNKNOWN,
            GAMEPAD,
            KEYBOARD_MOUSE,
            STEERING_WHEEL,
            FLIGHT_STICK,
            TOUCH_SCREEN,
        }

        public enum DirectX_T
        {
            UNKNOWN,
            DX9,
            DX10,
            DX11,
        }

        /// <summary>
        /// Strings are null until assigned. With EmitDefaultValue left at its default, a null
        /// string is still written as a nil element.
        /// </summary>
        [Description("Display name of the game")] [Browsable(true)] [DataMember(Name = "_DisplayName")] public string _DisplayName { get; set; }
        [Description("Entry GUID of the game")] [Browsable(true)] [DataMember(Name = "_EntryGUID")] public Guid _EntryGUID { get; set; }
        [Description("Game ID of the game")] [Browsable(true)] [DataMember(Name = "_GameID")] public string _GameID { get; set; }
        [Description("Genre of the game")] [Browsable(true)] [DataMember(Name = "Genre")] public GameGenre_T Genre { get; set; }
        /// <summary>
        /// Expansion and ExpansionOfGUID are set separately, and nothing here requires the GUID
        /// when the flag is true. SpecialEdition and SpecialEditionOfGuid follow the same pattern
        /// with a different casing.
        /// </summary>
        [Description("Expansion pack – is the game an expansion of another title")] [Browsable(true)] [DataMember(Name = "Expansion")] public bool Expansion { get; set; }
        [Description("Expansion game signature – GUID to the game for which this game is an expansion")] [Browsable(true)] [DataMember(Name = "ExpansionOfGUID")] public Guid ExpansionOfGUID { get; set; }
        [Description("Special edition – is the game a special edition of another title")] [Browsable(true)] [DataMember(Name = "SpecialEdition")] public bool SpecialEdition { get; set; }
        [Description("Special edition – GUID to the game of which this game is a special edition)")] [Browsable(true)] [DataMember(Name = "SpecialEditionOfGuid")] public Guid SpecialEditionOfGuid { get; set; }
        /// <summary>
        /// These flags sit beside PaymentModel with no code linking them, so a writer must itself
        /// keep, say, SubscriptionRequired true alongside PaymentModel SUBSCRIPTION_REQUIRED.
        /// </summary>
        [Description("Purchase required flag (must the user pay an up-front cost to license the title))")] [Browsable(true)] [DataMember(Name = "PurchaseRequired")] public bool PurchaseRequired { get; set; }
        [Description("Subscription required flag (must the user pay a recurring subscription to play the title)")] [Browsable(true)] [DataMember(Name = "SubscriptionRequired")] public bool SubscriptionRequired { get; set; }
        [Description("In-game transactions flag (does the game support in-game transactions)")] [Browsable(true)] [DataMember(Name = "InGameTransaction")] public bool InGameTransaction { get; set; }
        [Description("In-game virtual currency flag (does the game support in-game virtual currency)")] [Browsable(true)] [DataMember(Name = "InGameVirtualCurrency")] public bool InGameVirtualCurrency { get; set; }
        [Description("URL to sign up for and manage a game account")] [Browsable(true)] [DataMember(Name = "URLSignUp")] public string URLSignUp { get; set; }
        [Description("URL to add game time")] [Browsable(true)] [DataMember(Name = "URLGameTime")] public string URLGameTime { get; set; }
        [Description("URL to add virtual currency")] [Browsable(true)] [DataMember(Name = "URLAddVirtualCurrency")] public string URLAddVirtualCurrency { get; set; }
        [Description("Payment model including “Free to play”, “Subscription-based”, and “Purchase”")] [Browsable(true)] [DataMember(Name = "PaymentModel")] public PaymentModel_T PaymentModel { get; set; }
        [Description("Achievements support")] [Browsable(true)] [DataMember(Name = "AchievementsSupported")] public bool AchievementsSupported { get; set; }
        [Description("Type of achievements supported (by 3rd party service) ")] [Browsable(true)] [DataMember(Name = "AchievementsType")] public string AchievementsType { get; set; }
        [Description("ESRB Rating")] [Browsable(true)] [DataMember(Name = "Rating_ESRB")] public RatingESRB_T Rating_ESRB { get; set; }
        [Description("ESRB Rating reason")] [Browsable(true)] [DataMember(Name = "Rating_ESRB_Reason")] public string Rating_ESRB_Reason { get; set; }
        [Description("PEGI Rating Age")] [Browsable(true)] [DataMember(Name = "Rating_PEGI_Age")] public RatingPEGIAge_T Rating_PEGI_Age { get; set; }
        [Description("PEGI Rating ")] [Browsable(true)] [DataMember(Name = "Rating_PEGI_Desc")] public RatingPEGIDesc_T Rating_PEGI_Desc { get; set; }
        [Description("PEGI Rating reason")] [Browsable(true)] [DataMember(Name = "Rating_PEGI_Reason")] public string Rating_PEGI_Reason { get; set; }
        /// <summary>
        /// DateTime is a value type, so an unset ReleaseDate is DateTime.MinValue rather than null.
        /// </summary>
        [Description("Release date")] [Browsable(true)] [DataMember(Name = "ReleaseDate")] public DateTime ReleaseDate { get; set; }
        /// <summary>
        /// The class never creates its lists, so they are null on a new instance and after reading
        /// data that omits them; callers must allocate a list before adding to it.
        /// </summary>
        [Description("Languages supported")] [Browsable(true)] [DataMember(Name = "LangSupported")] public List<string> LangSupported { get; set; }
        [Description("Languages supported with full audio support")] [Browsable(true)] [DataMember(Name = "LanguagesSupportedWithFullAudio")] public List<string> LanguagesSupportedWithFullAudio { get; set; }
        [Description("Storage of the electronic documentation such as game manuals and help files")] [Browsable(true)] [DataMember(Name = "URLHelpFiles")] public string URLHelpFiles { get; set; }
        [Description("Links to a web-based location for all electronic documentation if the electronic documentation is not directly stored within the database")] [Browsable(true)] [DataMember(Name = "URLDocuments")] public string URLDocuments { get; set; }
        [Description("Link to a location for downloading the game installer")] [Browsable(true)] [DataMember(Name = "URLGameInstaller")] public string URLGameInstaller { get; set; }
        [Description("Number of players")] [Browsable(true)] [DataMember(Name = "NumOfPlayers")] public int NumOfPlayers { get; set; }
        [Description("Online multiplayer")] [Browsable(true)] [DataMember(Name = "OnLineMultiplayer")] public bool OnLineMultiplayer { get; set; }
        [Description("Offline multiplayer (mode requiring no internet connection for multi-player gaming)")] [Browsable(true)] [DataMember(Name = "OfflineMultiplayer")] public bool OfflineMultiplayer { get; set; }
        [Description("Devices that are supported")] [Browsable(true)] [DataMember(Name = "SupportingDevices")] public List<SupportingDevices_T> SupportingDevices { get; set; }
        [Description("Suggesting Devices")] [Browsable(true)] [DataMember(Name = "SuggestingDevices")] public List<ControlDevices_T> SuggestingDevices { get; set; }
        [Description("Ixtelin Core in-game overlay supported")] [Browsable(true)] [DataMember(Name = "IxtelinCoreSupported")] public bool IxtelinCoreSupported { get; set; }
        [Description("Ixtelin virtual keyboard supported")] [Browsable(true)] [DataMember(Name = "IxtelinVirtualKeyboardSupported")] public bool IxtelinVirtualKeyboardSupported { get; set; }
        [Description("Ixtelin virtual gamepad supported")] [Browsable(true)] [DataMember(Name = "IxtelinVirtualGamepadSupported")] public bool IxtelinVirtualGamepadSupported { get; set; }
        /// <summary>
        /// The C# property is PreferGameModeEnable, but its data member name is
        /// PreferGameModeEnabled, so the serialized element keeps the trailing d. Renaming the data
        /// member breaks reading of existing data.
        /// </summary>
        [Description("Game Mode enabled")] [Browsable(true)] [DataMember(Name = "PreferGameModeEnabled")] public bool PreferGameModeEnable { get; set; }
        [Description("Prefer Dx")] [Browsable(true)] [DataMember(Name = "PreferDx")] public DirectX_T PreferDx { get; set; }
        [Description("Prefer Control Device")] [Browsable(true)] [DataMember(Name = "PreferControlDevice")] public ControlDevices_T PreferControlDevice { get; set; }
        /// <summary>
        /// These are plain ints with no unit or range enforced here. StopTime is not checked
        /// against StartTime, and LastSessionDuration is stored rather than computed from them.
        /// </summary>
        [Description("Start Time")] [Browsable(true)] [DataMember(Name = "StartTime")] public int StartTime { get; set; }
        [Description("StopTime")] [Browsable(true)] [DataMember(Name = "StopTime")] public int StopTime { get; set; }
        [Description("Last Session Duration")] [Browsable(true)] [DataMember(Name = "LastSessionDuration")] public int LastSessionDuration { get; set; }
        /// <summary>
        /// The rolling totals are independent fields that the class never recomputes, so whatever
        /// updates session data must update each of them.
        /// </summary>
        [Description("Last 30 days session time total")] [Browsable(true)] [DataMember(Name = "Last30DaysSessionTime")] public int Last30DaysSessionTime { get; set; }
        [Description("Last 90 days session time total")] [Browsable(true)] [DataMember(Name = "Last90DaysSessionTime")] public int Last90DaysSessionTime { get; set; }
        [Description("Last 1 year session time total")] [Browsable(true)] [DataMember(Name = "Last1YearSessionTime")] public int Last1YearSessionTime { get; set; }
        [Description("All time session time total")] [Browsable(true)] [DataMember(Name = "AllTimeSessionTime")] public int AllTimeSessionTime { get; set; }
    }
}
