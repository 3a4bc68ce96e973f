/*
 * Holds the shared vocabulary for game scanner messages: application ids, list kinds, result
 * codes, packet types and command ids, the byte offsets of a packet header, and two helpers that
 * turn a data-contract object into bytes and back. The enums carry meaning through their numbers,
 * so a value written with one definition must be read with the same member order. A packet begins
 * with a 1-byte type, a 2-byte command id and a 4-byte length, and its payload starts at offset 7.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Ixtelin.GameScannerCommon
{
    public class Common
    {
        public static readonly string PipeName = "GameScannerPipe";

        /// <summary>
        /// Members after Emily take consecutive values in declaration order, so Heidi is 1 and Rig
        /// is 9. Custom is pinned at 255, so it keeps its value when members are appended.
        /// </summary>
        public enum AppName
        {
            Emily = 0,
            Heidi,
            IxtelinComms,
            Mel,
            Evnelia,
            RzCloudInstaller,
            SBApps,
            Evnelia2,
            GameScanner,
            Rig,
            Custom = 0xFF,
        }

        public enum GameListType
        {
            MASTER_LIST,
            LOCAL_LIST,
            USER_LIST,
            SETTINGS_LIST,
            HISTORY_LIST,
        }

        #region Errorcodes
        /// <summary>
        /// Values are implicit from GS_SUCCESS at 0, so GS_FAILED is 23 and GSC_NOT_IMPLEMENTED is
        /// 30. GSC_ codes are interleaved with GS_ codes: GS_GETGAME_IN_PROGRESS is 27, between two
        /// GSC_ codes. Informational results such as GS_SCAN_IDLE are nonzero too, so a nonzero
        /// code alone does not mean failure.
        /// </summary>
        public enum GameScannerErrorCode
        {
            GS_SUCCESS,
            GS_NOT_CONFIGURED,
            GS_MASTER_LIST_NOT_FOUND,
            GS_MASTER_LIST_EXT_NOT_FOUND,
            GS_MASTER_LIST_EMPTY,
            GS_MASTER_LIST_EXT_EMPTY,
            GS_LOCAL_LIST_NOT_FOUND,
            GS_LOCAL_LIST_EMPTY,
            GS_LOCAL_LIST_ITEM_FOUND,
            GS_LOCAL_LIST_ITEM_NOT_FOUND,
            GS_LOCAL_LIST_ITEM_ADDED,
            GS_USER_LIST_NOT_FOUND,
            GS_USER_LIST_ITEM_FOUND,
            GS_USER_LIST_ITEM_NOT_FOUND,
            GS_FAV_LIST_ITEM_NOT_FOUND,
            GS_FAV_LIST_ITEM_FOUND,
            GS_SCAN_IN_PROGRESS,
            GS_SCAN_IDLE,
            GS_GAME_NOT_FOUND,
            GS_UPDATE_ENABLED,
            GS_UPDATE_DISABLED,
            GS_ATT_LIST_NOT_ENOUGH_INFO,
            GS_BAD_INFO,
            GS_FAILED,
            GS_UNKNOWN,
            GSC_IPC_SERVICE_NOT_AVAILABLE,
            GSC_IPC_IO_ERROR,
            GS_GETGAME_IN_PROGRESS,
            GSC_IPC_SERVICE_NOT_INSTALLED,
            GSC_REQUEST_TIMEOUT,
            GSC_NOT_IMPLEMENTED
        };

        /// <summary>
        /// FALSE is 0, so an unset value reads as FALSE. NOT_FOUND (2) is a third state distinct
        /// from FALSE. GameAttributeState has the same members and values.
        /// </summary>
        public enum GameAttributeOption
        {
            FALSE,
            TRUE,
            NOT_FOUND
        }

        public enum GameAttributeState
        {
            FALSE,
            TRUE,
            NOT_FOUND
        }
        #endregion

        #region Packet
        /// <summary>
        /// Backed by byte so a value fills the single header byte at PKT_TYPE_LOC.
        /// </summary>
        public enum RzGSPacketType : byte
        {
            GS_TYPE_REQUEST = 0,
            GS_TYPE_RESPONSE = 1,
            GS_TYPE_EVENT = 2
        };

        /// <summary>
        /// Each group starts at a fixed base and counts up by one, so GS_START_SCAN is 0x1001 and
        /// GS_ADD_GAME_TO_UGL is 0x2002. Inserting a member mid-group shifts every later value in
        /// that group. The ushort backing matches the two header bytes at offsets 1 and 2.
        /// </summary>
        public enum RzGSPacketCmdID : ushort
        {
            // for configuration
            GS_CONFIG = 0x1000,
            GS_START_SCAN,
            GS_STOP_SCAN,
            GS_DISABLE_UPDATE,
            GS_ENABLE_UPDATE,
            GS_CONFIG_SET_USER,
            GS_START_EXT_SCAN,

            // for list handling
            GS_GET_LGL = 0x2000,
            GS_GET_UGL,
            GS_ADD_GAME_TO_UGL,
            GS_ADD_GAME_TO_UGL_EX,
            GS_REMOVE_GAME_IN_UGL,
            GS_REMOVE_GAME_IN_UGL_EX,
            GS_CLEAR_UGL,
            GS_CLEAR_UGL_EX,
            GS_REMOVE_GAME_IN_LGL,
            GS_CLEAR_LGL,
            GS_ADD_DETECTED_GAME,
            GS_LOAD_LGL,
            GS_SAVE_LGL,
            GS_MERGE_UGL,
            GS_MERGE_GSL,
            GS_ADD_STEAM_URL_TO_UGL,

            // attribute handling
            GS_SET_FAVORITE_STATE  = 0x3000,
            GS_GET_FAVORITE_STATE,
            GS_SET_OVERLAY_STATE,
            GS_SET_OVERLAY_STATE_EX,
            GS_GET_OVERLAY_STATE,
            GS_SET_HWBOOST_STATE,
            GS_GET_HWBOOST_STATE,
            GS_SET_ALIAS,
            GS_GET_ALIAS,
            GS_GET_GETGAMEEXTINFO,
            GS_SET_HIDDEN_STATE,
            GS_GET_HIDDEN_STATE,
            GS_SET_INTERACT_TIME,
            GS_GET_INTERACT_TIME,
            GS_SET_LASTPLAYEDGAME,
            GS_GET_LASTPLAYEDGAME,
            GS_SET_LAUNCHPARAMETERS,
            GS_SET_WORKINGDIRECTORY,
            GS_GET_WORKINGDIRECTORY,
            GS_GETGAMESIGNATURE,
            GS_GETMASTERGAMELISTVERSION,
            GS_GETMASTERGAMELISTEXTVERSION,
            GS_GET_USERLASTINTERACT_TIME,
            GS_SET_USERLASTINTERACT_TIME,
            GS_GET_USERLAUNCHPARAMETERS,
            GS_SET_USERLAUNCHPARAMETERS,
            GS_GET_USERTOTALPLAYEDTIME,
            GS_SET_USERTOTALPLAYEDTIME,
            GS_SETTINGS_CLEARGAMESETTINGS,
            GS_SETTINGS_GETGAMESETTINGS,
            GS_SETTINGS_REMOVEGAMESETTINGS,
            GS_UPDATE_GAMEPARAMETERS,
            

            // for state events
            GS_SCAN_FINISH_EVENT = 0x4000,
            GS_GAME_STARTED_EVENT,
            GS_GAME_STOPPED_EVENT,
            GS_LGL_UPDATED_EVENT,
            GS_LGL_XML_UPDATED_EVENT,
            GS_UGL_XML_UPDATED_EVENT,
            GS_MGL_XML_UPDATED_EVENT,
            GS_FILE_DOWNLOAD_COMPLETE_EVENT,
            GS_UPDATE_CHECKING_COMPLETE_EVENT,
            GS_SETTINGS_LIST_UPDATE_EVENT,
            GS_LOL_START_EVENT,
            GS_LOL_STOP_EVENT,
            GS_GAME_FOUND_EVENT,
            GS_GAME_STARTED_WITH_PID_EVENT,
            GS_GAME_STOPPED_WITH_PID_EVENT,
            GS_GAME_CHILD_START_EVENT,

            // for utility functions
            GS_GET_XML_FOLDER = 0x5000,
            GS_GET_XML_FILENAME,
            GS_UTIL_GETEXPANDEDPATH,
            GS_UTIL_GETOVERLAYSUPPORTOPTION,
            GS_UTIL_GETVERSION,
            GS_UTIL_GETSERVICEVERSION,
            GS_UTIL_GETXMLFILENAME,
            GS_UTIL_GETXMLFOLDER,
            GS_GET_RUNNINGGAME,
            GS_GET_RUNNINGGAMESYNC,
            /// <summary>
            /// Although named as events, this member (0x500A) and the next three sit in the 0x5000
            /// utility block, so the block alone does not tell whether an id is an event.
            /// </summary>
            GS_GETGAME_FINISH_EVENT,
            GS_LAUNCHER_STARTED_EVENT,
            GS_LAUNCHER_STOPPED_EVENT,
            GS_SCAN_FINISH_EVENT_EX,
            GS_UTIL_GETEXDENTDED_LOCALGAMELIST_FILENAME,
        }
        // offset loc of packet
        public const int PKT_TYPE_LOC       = 0;
        /// <summary>
        /// The gaps between offsets give the field widths: type 1 byte, command id 2 bytes, length
        /// 4 bytes (3 to 6), then the payload. For example, a 5-byte payload makes a 12-byte
        /// packet, with the payload at indexes 7 to 11.
        /// </summary>
        public const int PKT_CMDID_LOC      = 1;
        public const int PKT_LENGTH_LOC     = 3;
        public const int PKT_DATA_LOC       = 7;
        public const int PKT_HEADER_LENGTH  = PKT_DATA_LOC;

        #endregion // End Packet

        #region gamelist serialize functions
        /// <summary>
        /// Writes obj as data-contract XML into a memory stream and returns the bytes. The reader
        /// must pass the same objType to DeserializeBytes2Object, since the serializer expects that
        /// type's contract name.
        /// </summary>
        public static byte[] SerializeObject2Bytes(Type objType, object obj)
        {
            try
            {
                byte[] bytes;
                using (MemoryStream stream = new MemoryStream())
                {
                    System.Runtime.Serialization.DataContractSerializer ser
                        = new System.Runtime.Serialization.DataContractSerializer(objType);
                    ser.WriteObject(stream, obj);
                    // ToArray returns only the bytes written, not the stream's spare buffer
                    // capacity.
                    bytes = stream.ToArray();
                }
                return bytes;
            }
            catch (InvalidOperationException)
            {
                return SerializeObject2Bytes(objType, obj);
            }
        }

        /// <summary>
        /// Reads one object of objType from source. A null source throws from the MemoryStream
        /// constructor, outside the try. Any read failure is swallowed and a plain object is
        /// returned instead of null, so a cast with "as" yields null and a direct cast throws.
        /// </summary>
        public static object DeserializeBytes2Object(Type objType, byte[] source)
        {
            System.Runtime.Serialization.DataContractSerializer ser
                = new System.Runtime.Serialization.DataContractSerializer(objType);

            object obj = new object();

            using (MemoryStream stream = new MemoryStream(source))
            {
                try
                {
                    obj = ser.ReadObject(stream);
                }
                catch (Exception)
                { }
            }

            return obj;
        }
        #endregion
    }
}
