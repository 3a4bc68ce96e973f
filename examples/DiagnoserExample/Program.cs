// Example: DiagnoserExample <base URL> <md5> <plain DLL> <zipped DLL>. Downloads the plain DLL
// from <base URL>/<plain DLL> and the zipped one from <base URL>/<name>.zip into the folder
// "downloads" under the current directory, prints each item's status and error, then checks
// both files against the md5.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ComponentsDiagnoser;

namespace DiagnoserExample
{
    static class Program
    {
        static void Main(string[] args)
        {
            string baseUrl = args[0], md5 = args[1], plain = args[2], zipped = args[3];
            Directory.CreateDirectory("downloads");
            var diagnose = ComponentFactory.GetComponentsDiagnose();
            var completed = new ManualResetEventSlim();
            ComponentDownloadInfo done = null;
            diagnose.DownloadCompleted += (s, info) => { if (info.Downlist.Count() == 2) { done = info; completed.Set(); } };

            diagnose.DownloadDll(plain, baseUrl + "/" + plain, "downloads", "1.0", md5);
            diagnose.DownloadDll(zipped, baseUrl + "/" + Path.GetFileNameWithoutExtension(zipped) + ".zip", "downloads", "1.0", md5, DownloadFileType.Zip);
            completed.Wait(TimeSpan.FromSeconds(30));

            Console.WriteLine($"download: {done?.Status}");
            foreach (var item in done?.Downlist ?? new ComponentDownloadItemInfo[0])
                Console.WriteLine($"  {item.Name}: {item.Status}, error {item.Error}, {item.TransferedSize} bytes");
            foreach (var name in new[] { plain, zipped })
                Console.WriteLine($"detect downloads\\{name}: {diagnose.DetectDll("downloads\\" + name, "1.0", md5)}");
        }
    }
}
