/*
 * Declares the external audio input choices and the device light states.
 */

using System.Windows.Interop;

namespace Ixtelin.Component.FPSServiceEx
{
    /// <summary>
    /// Members take the implicit values 0 to 2, so AUDIO_NONE is the default.
    /// </summary>
    public enum EXTERNAL_AUDIO_SOURCE
    {
        AUDIO_NONE,
        AUDIO_AUX,
        AUDIO_MIC
    }

    /// <summary>
    /// Off and on are 0 and 1, and the other states run from 0x10 to 0x18.
    /// </summary>
    public enum LED_STATUS
    {
        STATUS_OFF=0,
        STATUS_ON=1,
        STATUS_ON_RED=0x10,
        STATUS_ON_GREEN=0x11,
        STATUS_FLASH_RED_05S=0x12,
        STATUS_FLASH_GREEN_1S=0x13,
        STATUS_FLASH_RED_01S=0x14,
        STATUS_FLASH_GREEN_01S=0x15,
        STATUS_FLASH_ROTATION=0x16,
        STATUS_FLASH_BREETH_RED=0x17,
        STATUS_FLASH_BREETH_GREEN=0x18 
        
    };
}
