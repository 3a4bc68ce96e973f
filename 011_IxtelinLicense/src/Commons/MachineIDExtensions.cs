/*
 * Builds a device fingerprint by joining the MAC address, volume serial number and OS id with
 * underscores, such as "AA_12_7", then Base64-encoding the UTF-8 bytes.
 */
using System;
using System.Text;
using OpenSSL.Crypto;
using Ixtelin.Emily.Common;

namespace Ixtelin.License.Commons
{
    internal static class MachineIDExtensions
    {
        public static string ToDeviceFingerprintBase64(this MachineID mID)
        {
            var base64Str = string.Format("{0}_{1}_{2}", mID.MacAddress, mID.VolumeSerialNumber, mID.SystemOSId);

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(base64Str));
        }
    }
}
