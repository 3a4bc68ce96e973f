using Ixtelin.GoogleAnalytics.Core;
using IxtelinCortex.GoogleAnalytics;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace Ixtelin.Evnelia.InstallStats
{
    class Program
    {
        private static readonly string StatsBaseURL = System.Configuration.ConfigurationManager.AppSettings["StatsBaseURL"] ?? "https://telemetry.example";

        static void Main(string[] args)
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            SendStatsCore();
        }

        private static void SendStatsCore()
        {
            try
            {
                const string statsUrlTemplate = "/installstat?action={0}&oldversion={1}&version={2}&uuid={3}";
                if (GetRegistryValue("ReportStatus") != "0")
                    return;

                WriteRegistryValue("ReportStatus", 1);

                string actionString = GetRegistryValue("ActionType").Trim().ToLower();

                if (actionString == "install")
                {
                    var uuid = GetRegistryValue("UUID").ToLower();
                    var oldVersion = GetRegistryValue("OldVersion");
                    var currentVersion = GetRegistryValue("CurrentVersion");
                    var uriForHash = string.Format(statsUrlTemplate, actionString, oldVersion, currentVersion, uuid);
                    SendStatsRequest(uriForHash);

                    CortexGAHitsTracker.Instance.Initialize(currentVersion, 20);
                    CortexGAHitsTracker.Instance.SendInstallHitAsync().Wait();
                }
                else if (actionString == "upgrade")
                {
                    var uuid = GetRegistryValue("UUID").ToLower();
                    var oldVersion = GetRegistryValue("OldVersion");
                    var currentVersion = GetRegistryValue("CurrentVersion");
                    var uriForHash = string.Format(statsUrlTemplate, actionString, oldVersion, currentVersion, uuid);
                    SendStatsRequest(uriForHash);

                    CortexGAHitsTracker.Instance.Initialize(currentVersion, 20);
                    CortexGAHitsTracker.Instance.SendUpgradeHitAsync(oldVersion).Wait();
                }
                else if (actionString == "uninstall")
                {
                    var uuid = GetRegistryValue("UUID").ToLower();
                    var oldVersion = GetRegistryValue("OldVersion");
                    var currentVersion = GetRegistryValue("CurrentVersion");
                    var uriForHash = string.Format(statsUrlTemplate, actionString, oldVersion, currentVersion, uuid);
                    SendStatsRequest(uriForHash);

                    CortexGAHitsTracker.Instance.Initialize(currentVersion, 20);
                    CortexGAHitsTracker.Instance.SendUninstallHitAsync().Wait();

                    DeleteItselfByCMD();
                }

            }
            catch (Exception)
            {
            }
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var resourceName = new AssemblyName(args.Name).Name + ".dll";
            var resource = Array.Find(typeof(Program).Assembly.GetManifestResourceNames(), element => element.EndsWith(resourceName));

            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
            {
                var assemblyData = new byte[stream.Length];
                stream.Read(assemblyData, 0, assemblyData.Length);
                return Assembly.Load(assemblyData);
            }
        }

        public static string GetRegistryValue(string keyName)
        {
            RegistryKey swKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            swKey = swKey.OpenSubKey("SOFTWARE\\Ixtelin\\IxtelinCortex", true);

            if (swKey.GetValue(keyName) == null)
            {
                return string.Empty;
            }
            else
            {
                return swKey.GetValue(keyName).ToString();
            }
        }

        private static void WriteRegistryValue(string keyName, object value)
        {
            RegistryKey swKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            swKey = swKey.OpenSubKey("SOFTWARE\\Ixtelin\\IxtelinCortex", true);
            swKey.SetValue(keyName, value);
        }

        private static void SendStatsRequest(string uriForHash)
        {
            try
            {
                var uri = string.Format("{0}{1}", StatsBaseURL, uriForHash);

                using (var client = new HttpClient())
                {
                    const string key = "YOUR_HMAC_KEY";
                    using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                    {
                        var hashBytes = hmac.ComputeHash(Encoding.UTF8.GetBytes(uriForHash));
                        var builder = new StringBuilder();
                        for (var i = 0; i < hashBytes.Length; i++)
                        {
                            builder.Append(hashBytes[i].ToString("x2"));
                        }
                        client.DefaultRequestHeaders.Authorization = AuthenticationHeaderValue.Parse(builder.ToString());
                        client.GetStringAsync(uri).Wait();
                    }
                }
            }
            catch
            {
            }
        }

        private static void DeleteItselfByCMD()
        {
            Process.Start(new ProcessStartInfo("cmd.exe",
                "/C ping 1.1.1.1 -n 2 -w 1000 > Nul & Del \"" +
                Path.Combine(Environment.CurrentDirectory, "CortexInstallStats.exe") + "\"")
            { UseShellExecute = false, WindowStyle = ProcessWindowStyle.Hidden, CreateNoWindow = true });
        }
    }
}
