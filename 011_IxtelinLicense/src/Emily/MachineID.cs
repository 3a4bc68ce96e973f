namespace Ixtelin.Emily.Common
{
    /// <summary>
    /// The hardware identity of a machine that a licence is bound to.
    /// </summary>
    public class MachineID
    {
        public string MacAddress { get; set; }

        public string VolumeSerialNumber { get; set; }

        public string SystemOSId { get; set; }
    }
}
