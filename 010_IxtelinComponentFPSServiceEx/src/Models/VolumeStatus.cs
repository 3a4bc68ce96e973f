/*
 * Reports an open flag, an integer volume and a device status for one audio device.
 */
namespace Ixtelin.Component.FPSServiceEx.Models
{
    public class VolumeStatus
    {

        public bool IsOpen { get; set; }

        public int Volume { get; set; }

        public InOutputDeviceStatus DeviceStatus { get; set; }
    }
}
