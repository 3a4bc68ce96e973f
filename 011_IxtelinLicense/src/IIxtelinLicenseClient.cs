/*
 * Asynchronous contract for license operations: redeem a license code, read the current license
 * for a machine or a device, and check or start a free trial.
 */
using System.Threading.Tasks;
using Ixtelin.Emily.Common;

namespace Ixtelin.License
{
    public interface IIxtelinLicenseClient
    {
        Task<IxtelinLicenseResult<License>> RegisterAsync(string licenseCode);
        Task<IxtelinLicenseResult<License>> GetCurrentLicenseAsync(MachineID machineID);
        Task<IxtelinLicenseResult<License>> GetLicenseAsync(DeviceIdentity deviceID);
        Task<bool> IsRegisteredFreeTrialAsync(MachineID machineID);
        Task<IxtelinLicenseResult<License>> RegisterFreeTrialAsync(MachineID machineID);
    }
}
