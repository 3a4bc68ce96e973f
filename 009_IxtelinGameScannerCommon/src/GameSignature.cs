/*
 * Describes one game entry as a data contract: how to detect it (default exes and folders,
 * registry keys, Steam id), how to launch it, its ids, overlay and hardware-boost flags, run times
 * and display data. Every public property except SourceEx is a plain get/set over a private field
 * and is serialized under its DataMember name. SourceEx is instead persisted through the private
 * _sourceEx string and falls back to Source when that string is empty. Category, Description and
 * Browsable attributes shape how a property grid lists the properties, not what
 * DataContractSerializer writes.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;

namespace Ixtelin.GameScannerCommon
{
    /// <summary>
    /// An empty Namespace writes elements without an XML namespace. Members without an Order are
    /// written sorted by name, so element order in the output does not follow the property order
    /// here.
    /// </summary>
    [DataContract(Name = "GameSignature", Namespace = "")]
    public class GameSignature
    {
        #region Enumerations
        /// <summary>
        /// ALL is the last member, with value 10, after the ten single attributes. Adding an
        /// attribute before it changes ALL's number.
        /// </summary>
        public enum GameAttribute
        {
            ALIAS,
            HIDDEN_STATE,
            FAVORITE_STATE,
            OVERLAY_STATE,
            HWBOOST_STATE,
            WORKING_DIR,
            TOTAL_PLAYED_TIME,
            LAST_INTERACT_TIME,
            LAUNCH_PARAMS,
            ENTRY_GUID,
            ALL
        }

        /// <summary>
        /// NONE is 0, so DetectingMethod reads NONE on a signature where it was never set.
        /// </summary>
        public enum DetectMethod
        {
            NONE,
            REGISTRY,
            REGISTRY_GAMEUX,
            REGISTRY_UNINSTALL,
            REGISTRY_DEFAULT,
            EXE_PATH,
            EXE_PATH_AUTODETECT,
            MANUAL,
            DEEP_SEARCH,
            STEAM_ID,
            STEAM_EXE,
            STEAM_REGISTRY
        }

        /// <summary>
        /// WINDOWS is 0, so PlatForm defaults to WINDOWS when never set.
        /// </summary>
        public enum GamePlatform
        {
            WINDOWS,
            OSX,
            LINUX,
            OTHER
        }

        public enum BlacklistOptions
        {
            NONE,
            IGNORED
        }

        /// <summary>
        /// TRUE is listed first and so is 0. An OverlayDefault that was never set therefore reads
        /// as TRUE, the opposite of a bool's default false.
        /// </summary>
        public enum OverlayDefaultSetting
        {
            TRUE,
            FALSE
        }

        /// <summary>
        /// The five members share names and numbers (0 to 4) with the first five of GameSourceEx,
        /// which the SourceEx getter relies on when it casts Source.
        /// </summary>
        public enum GameSource
        {
            DIRECT,
            ORIGIN,
            STEAM,
            GAMEFLY,
            UNKNOWN
        }

        /// <summary>
        /// Beyond the shared five, BATTLENET is 5 up to GARENA at 9. SourceEx is stored by member
        /// name, so renaming a member makes previously stored names fail to parse, and the getter
        /// turns that into UNKNOWN.
        /// </summary>
        public enum GameSourceEx
        {
            // For backward compact, should not change the order
            DIRECT,
            ORIGIN,
            STEAM,
            GAMEFLY,
            UNKNOWN,
            BATTLENET,
            UPLAY,
            NEXON,
            GOGGALAXY,
            GARENA        
        }
        #endregion

        #region private member
        /// <summary>
        /// Backing fields for the public properties. Apart from _sourceEx, none carries DataMember,
        /// so the serializer reaches their values only through the properties.
        /// </summary>
        private string _defaultExe;
        private string _alternativeExe;
        private string _defaultExe32;
        private string _defaultExe64;
        private string _defaultFolder;
        private string _defaultFolder32;
        private string _defaultFolderExe;
        private string _defaultFolderExe32;
        private string _defaultInfo01;
        private string _defaultInfo02;
        private string _defaultSteamID;
        private string _displayName;
        private string _manufacturer;
        private GameSource _source;
        /// <summary>
        /// A private auto-property rather than a field, yet DataContractSerializer reads and writes
        /// it because it has DataMember. It holds a GameSourceEx member name such as "BATTLENET",
        /// or null when SourceEx was never set; the public SourceEx has no DataMember of its own.
        /// </summary>
        [DataMember(Name = "SourceEx")]
        private string _sourceEx { get; set; } // Temporary store the SourceEx info
        private string _version;
        private Icon _gameIcon;
        private string _displayIconPath;
        private Guid _entryGUID;
        private Guid _gameGUID;
        private string _gameID;
        private GamePlatform _platform;
        private string _machineID;
        private string _launchParams;
        private string _launchExe;
        private string _launchUrl;
        private string _launchHelper;
        private string _launchHelperExcludables;
        private string _runningExe;
        private string _registryKey;
        private string _registryPathKeyName;       
        private DetectMethod _detectMethod;
        private DateTime _startTime;
        private DateTime _stopTime;
        private DateTime _lastInteractTime;
        private string _processName;
        private bool _overlayEnabled;
        private string _overlayTrackingOption01;
        private bool _hwBoostEnabled;
        private string _gameInfo;
        private string _gameInfoRIG;
        private string _renderOptionDx9;
        private BlacklistOptions _blackListOption;
        private OverlayDefaultSetting _overlayDefault;
        private string _gameRenders;
        #endregion

        /// <summary>
        /// The DataMember Name fixes the XML element name, so a property can be renamed freely.
        /// Changing a Name string, however, stops existing data from filling that property.
        /// </summary>
        [Description("Display name of the game")]
        [DataMember(Name = "DisplayName"), Category("1.Info")]
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        /// <summary>
        /// The element name keeps the capital F exactly, since XML element names are case
        /// sensitive. The 1. to 4. prefixes on Category make a property grid sorted by category
        /// name show Info, Identification, Launch Info and Detect Info in that order.
        /// </summary>
        [DataMember(Name = "PlatForm"), Category("1.Info")]
        public GamePlatform PlatForm
        {
            get
            {
                return _platform;
            }
            set
            {
                _platform = value;
            }
        }

        [DataMember(Name = "Manufacturer"), Category("1.Info")]
        [Description("Publisher of the game")]
        public string Manufacturer
        {
            get
            {
                return _manufacturer;
            }
            set
            {
                _manufacturer = value;
            }
        }

        [Category("1.Info")]
        [Description("How the game is acquired - Direct/Origin/Steam/Gamefly/Unknown")]
        [DataMember(Name = "Source")]
        public GameSource Source
        {
            get { return _source; }
            set { _source = value; }
        }

        [Description("How the game is acquired - Direct/Origin/Steam/Gamefly/Unknown")]
        [Category("1.Info")]
        public GameSourceEx SourceEx
        {
            get
            {
                GameSourceEx source;
                if(string.IsNullOrEmpty(_sourceEx))
                {
                    // For backward compact
                    source = (GameSourceEx)_source;
                }
                else if(!Enum.TryParse<GameSourceEx>(_sourceEx, out source))
                {
                    source = GameSourceEx.UNKNOWN; // If it store a wrong value, set to GameSourceEx::UNKNOWN
                }

                return source;
            }
            set
            {
                // Stores the member name, not its number, so setting GOGGALAXY persists
                // "GOGGALAXY" under the SourceEx element. _source is left as it was.
                string str = value.ToString();
                if (_sourceEx != str){ _sourceEx = str; }
            }
        }

        [DataMember(Name = "Version"), Description("Current version of the game"), Category("1.Info")]
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        [Description("Hardware Boosting is enabled or not"), Category("1.Info")]
        [DataMember(Name = "HWBoostEnabled")]
        public bool HWBoostEnabled
        {
            get { return _hwBoostEnabled; }
            set { _hwBoostEnabled = value; }
        }

        [Category("1.Info")]
        [Description("Overlay is enabled or not")]
        [DataMember(Name = "OverlayEnabled")]
        public bool OverlayEnabled
        {
            get { return _overlayEnabled; }
            set { _overlayEnabled = value; }
        }

        [Description("Option for tracking"), Category("1.Info")]
        [DataMember(Name = "OverlayTrackingOption01")]
        public string OverlayTrackingOption01
        {
            get { return _overlayTrackingOption01; }
            set { _overlayTrackingOption01 = value; }
        }

        [DataMember(Name = "GameInfo"), Category("1.Info")]
        [Description("GameInfo - Xtrap or Direct Input")]
        public string GameInfo
        {
            get { return _gameInfo; }
            set { _gameInfo = value; }
        }

        [Description("GameInfoRIG - Xtrap or Direct Input for RIG")]
        [Category("1.Info")]
        [DataMember(Name = "GameInfoRIG")]
        public string GameInfoRIG
        {
            get { return _gameInfoRIG; }
            set { _gameInfoRIG = value; }
        }

        [DataMember(Name = "RenderOptionDx9"), Category("1.Info")]
        [Description("Dx9 option")]
        public string RenderOptionDx9
        {
            get { return _renderOptionDx9; }
            set { _renderOptionDx9 = value; }
        }

        [DataMember(Name = "BlackListOption"), Category("1.Info")]
        [Description("Blacklist Option")]
        public BlacklistOptions BlackListOption
        {
            get { return _blackListOption; }
            set { _blackListOption = value; }
        }

        [DataMember(Name = "OverlayDefault"), Category("1.Info")]
        [Description("Default overlay setting")]
        public OverlayDefaultSetting OverlayDefault
        {
            get { return _overlayDefault; }
            set { _overlayDefault = value; }
        }

        [DataMember(Name = "EntryGUID"), Category("2.Identification")]
        public Guid EntryGUID
        {
            get { return _entryGUID; }
            set { _entryGUID = value; }
        }

        [DataMember(Name = "GameGUID"), Category("2.Identification")]
        public Guid GameGUID
        {
            get { return _gameGUID; }
            set { _gameGUID = value; }
        }

        [DataMember(Name = "GameID"), Category("2.Identification")]
        public string GameID
        {
            get { return _gameID; }
            set { _gameID = value; }
        }

        /// <summary>
        /// Browsable(false) only hides MachineID from a property grid; its DataMember still
        /// serializes it.
        /// </summary>
        [DataMember(Name = "MachineID"), Category("2.Identification"), Browsable(false)]
        public string MachineID
        {
            get { return _machineID; }
            set { _machineID = value; }
        }

        [DataMember(Name = "LaunchParams"), Category("3.Launch Info")]
        [Description("Optional parameters for launching the game")]
        public string LaunchParams
        {
            get { return _launchParams; }
            set { _launchParams = value; }
        }

        [DataMember(Name = "LaunchExe"), Category("3.Launch Info"), Browsable(true)]
        [Description("Verified exe path of the game")]
        public string LaunchExe
        {
            get { return _launchExe; }
            set { _launchExe = value; }
        }

        [DataMember(Name = "LaunchUrl"), Category("3.Launch Info"), Browsable(true)]
        [Description("Verified URL of the steam game")]
        public string LaunchUrl
        {
            get { return _launchUrl; }
            set { _launchUrl = value;}
        }

        [DataMember(Name = "LaunchHelper"), Category("3.Launch Info"), Browsable(true)]
        [Description("Launch Helper for the game")]
        public string LaunchHelper
        {
            get { return _launchHelper; }
            set { _launchHelper = value; }
        }

        [DataMember(Name = "LaunchHelperExcludables"), Category("3.Launch Info"), Browsable(true)]
        [Description("Exclude these exes from Launch Helper's match criteria when manually adding games")]
        public string LaunchHelperExcludables
        {
            get { return _launchHelperExcludables; }
            set { _launchHelperExcludables = value; }
        }
         
        [DataMember(Name = "AlternativeExe"), Category("4.Detect Info")]
        [Description("Alternative exe of the game")]
        public string AlternativeExe
        {
            get { return _alternativeExe; }
            set { _alternativeExe = value; }
        }

        [DataMember(Name = "DefaultExe"), Category("4.Detect Info")]
        [Description("Default exe of the game")]
        public string DefaultExe
        {
            get { return _defaultExe; }
            set { _defaultExe = value; }
        }

        [DataMember(Name = "DefaultExe32"), Category("4.Detect Info")]
        [Description("Default 32bit exe of the game")]
        public string DefaultExe32
        {
            get { return _defaultExe32; }
            set { _defaultExe32 = value; }
        }

        [DataMember(Name = "DefaultExe64"), Category("4.Detect Info")]
        [Description("Default 64bit exe of the game")]
        public string DefaultExe64
        {
            get { return _defaultExe64; }
            set { _defaultExe64 = value; }
        }

        [DataMember(Name = "DefaultFolder"), Category("4.Detect Info")]
        [Description("Default folder where the game can be found")]
        public string DefaultFolder
        {
            get { return _defaultFolder; }
            set { _defaultFolder = value; }
        }

        [DataMember(Name = "DefaultFolder32"), Category("4.Detect Info")]
        [Description("Default folder where the game can be found")]
        public string DefaultFolder32
        {
            get { return _defaultFolder32; }
            set { _defaultFolder32 = value; }
        }

        [DataMember(Name = "DefaultFolderExe"), Category("4.Detect Info")]
        [Description("Default Parent Folder + Exe")]
        public string DefaultFolderExe
        {
            get { return _defaultFolderExe; }
            set { _defaultFolderExe = value; }
        }

        [DataMember(Name = "DefaultFolderExe32"), Category("4.Detect Info")]
        [Description("Default Parent Folder + Exe")]
        public string DefaultFolderExe32
        {
            get { return _defaultFolderExe32; }
            set { _defaultFolderExe32 = value; }
        }

        [DataMember(Name = "DefaultInfo01"), Category("4.Detect Info")]
        [Description("File description")]
        public string DefaultInfo01
        {
            get { return _defaultInfo01; }
            set { _defaultInfo01 = value; }
        }

        [DataMember(Name = "DefaultInfo02"), Category("4.Detect Info")]
        [Description("File description")]
        public string DefaultInfo02
        {
            get { return _defaultInfo02; }
            set { _defaultInfo02 = value; }
        }

        [DataMember(Name = "DefaultSteamID"), Category("4.Detect Info")]
        [Description("Default Steam ID where the game can be found")]
        public string DefaultSteamID
        {
            get { return _defaultSteamID; }
            set { _defaultSteamID = value; }
        }

        [DataMember(Name = "RunningExe"), Category("4.Detect Info")]
        [Description("Running exeutable of the game")]
        public string RunningExe
        {
            get { return _runningExe; }
            set { _runningExe = value; }
        }

        [DataMember(Name = "RegistryKey"), Category("4.Detect Info")]
        [Description("Registry where the exe path of the game could be found")]
        public string RegistryKey
        {
            get { return _registryKey; }
            set { _registryKey = value; }
        }

        [DataMember(Name = "RegistryPathKeyName"), Category("4.Detect Info")]
        [Description("Registry key name where the exe path of the game could be found")]
        public string RegistryPathKeyName
        {
            get { return _registryPathKeyName; }
            set { _registryPathKeyName = value; }
        }

        /// <summary>
        /// DateTime.MinValue until set, because DateTime is a value type with no null state.
        /// </summary>
        [Description("Time when the item interact with user"), Category("1.Info")]
        [DataMember(Name = "LastInteractTime")]
        public DateTime LastInteractTime
        {
            get { return _lastInteractTime; }
            set { _lastInteractTime = value; }
        }

        /// <summary>
        /// Has no Category, so a property grid lists it under its default Misc group. StartTime,
        /// StopTime, ProcessName, GameIcon and DisplayIconPath are the same.
        /// </summary>
        [DataMember(Name = "DetectingMethod"), Browsable(true)]
        public DetectMethod DetectingMethod
        {
            get { return _detectMethod; }
            set { _detectMethod = value; }
        }

        /// <summary>
        /// StartTime and StopTime are set independently and are DateTime.MinValue until assigned.
        /// Nothing here derives one from the other or computes a duration.
        /// </summary>
        [Browsable(true), DataMember(Name = "StartTime")]
        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        [Browsable(true), DataMember(Name = "StopTime")]
        public DateTime StopTime
        {
            get { return _stopTime; }
            set { _stopTime = value; }
        }

        [Browsable(true), DataMember(Name = "ProcessName")]
        public string ProcessName
        {
            get { return _processName; }
            set { _processName = value; }
        }

        /// <summary>
        /// The setter only replaces the reference to the Icon. A previously held icon is not
        /// disposed here and stays with whoever created it.
        /// </summary>
        [Browsable(true), DataMember(Name = "GameIcon")]
        public Icon GameIcon
        {
            get { return _gameIcon;}
            set { _gameIcon = value;}
        }

        [Browsable(true), DataMember(Name = "DisplayIconPath")]
        public string DisplayIconPath
        {
            get { return _displayIconPath; }
            set { _displayIconPath = value; }
        }

        /// <summary>
        /// Grouped under 4.Detect Info with the detection fields even though it is declared last.
        /// Grid grouping follows Category, not declaration order.
        /// </summary>
        [DataMember(Name = "GameRenders"), Category("4.Detect Info")]
        [Description("Render method used in the game")]
        public string GameRenders
        {
            get { return _gameRenders; }
            set { _gameRenders = value; }
        }
    }
}
