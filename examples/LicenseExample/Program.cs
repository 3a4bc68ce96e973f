// Example: calls each job of the licence client against the server given as the argument
// (the stand-in stubs/LicenseServer on this machine) and prints what the client makes of the answers.
using System;
using System.Threading.Tasks;
using Ixtelin.Emily.Common;
using Ixtelin.License;

namespace LicenseExample
{
    static class Program
    {
        static void Main(string[] args)
        {
            var client = new IxtelinLicenseClient
            {
                ServerUrl = args.Length > 0 ? args[0] : "http://localhost:8086",
                UserUUID = "example-user",
                UserToken = "example-token",
                AppID = "example-app",
                ServiceCode = "example-service"
            };
            var machine = new MachineID { MacAddress = "00-11-22-33-44-55", VolumeSerialNumber = "1234-ABCD", SystemOSId = "example-os" };

            Show("RegisterAsync", () => Describe(client.RegisterAsync("EXAMPLE-CODE")));
            Show("GetCurrentLicenseAsync", () => Describe(client.GetCurrentLicenseAsync(machine)));
            Show("GetLicenseAsync", () => Describe(client.GetLicenseAsync(new DeviceIdentity { SerialNumber = "SN1", ProductCode = "P1" })));
            Show("IsRegisteredFreeTrialAsync", async () => "free trial taken: " + await client.IsRegisteredFreeTrialAsync(machine));
            Show("RegisterFreeTrialAsync", () => Describe(client.RegisterFreeTrialAsync(machine)));
        }

        static async Task<string> Describe(Task<IxtelinLicenseResult<License>> call)
        {
            var license = (await call).Data;
            return $"licence {license.Code}, registered {license.RegisterTime}, expires {license.ExpireTime}";
        }

        static void Show(string job, Func<Task<string>> call)
        {
            try
            {
                Console.WriteLine(job + ": " + call().Result);
            }
            catch (AggregateException e) when (e.InnerException is IxtelinLicenseRequestException refusal)
            {
                Console.WriteLine(job + ": refused, " + refusal.Message);
            }
        }
    }
}
