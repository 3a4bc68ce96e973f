/*
 * State of an input or output device. The explicit values 0 to 2 stay fixed even if members are
 * reordered.
 */
using Newtonsoft.Json;
using System.Linq;

namespace Ixtelin.Component.FPSServiceEx.Models
{
    public enum InOutputDeviceStatus
    {
        /// <summary>
        /// The device does not exist in the system.
        /// </summary>
        NotPresent = 0,

        /// <summary>
        /// The device is connected and we can use (record) from it.
        /// </summary>
        Active = 1,

        /// <summary>
        /// The device is disabled in the Windows settings.
        /// </summary>
        Disable = 2
    }
}
