/*
 * Migrates user profile data from older product folders into the IxtelinCortex folders under
 * ProgramData and LocalAppData, with the route picked by the first command-line argument. Main
 * selects one of two update routines, and each copies a source folder tree recursively into the
 * new location. The ProgramData route first rewrites the HomeFolder value in the account XML
 * files, then copies while skipping the ProductUpdates path stored in the shared static field.
 * Most failures are swallowed, so the process ends quietly whether or not the migration finished.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;

namespace Ixtelin.Evnelia.UserProfileDataUpdater
{
    class Program
    {
        /// <summary>
        /// Upper-cased full path of the ProductUpdates folder, compared against source paths during
        /// the copy. It is set only on the UpdateFromRGB route, which is the only route that reads
        /// it.
        /// </summary>
        static string ProductUpdatesDir;

        static void Main(string[] args)
        {
            var productCode = args[0];
            // Both argument values run the same routine; any other value does nothing.
            if (productCode == "UpdateFromRGB" || productCode == "UpdateFromOldIxtelinCortex")
            {
                ProductUpdatesDir = Path.Combine(Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%\Ixtelin\IxtelinCortex"), "ProductUpdates").ToUpperInvariant();
                UpdateFromRGB();
            }
            else if (productCode == "UpdateFromGBOrIxtelinLauncher")
                UpdateFromGBOrIxtelinLauncher();
        }

        private static void UpdateFromGBOrIxtelinLauncher()
        {
            try
            {

                string destDir = Environment.ExpandEnvironmentVariables(@"%LOCALAPPDATA%\Ixtelin\IxtelinCortex");
                if (!Directory.Exists(destDir))
                    Directory.CreateDirectory(destDir);

                string sourceDir = Environment.ExpandEnvironmentVariables(@"%LOCALAPPDATA%\Ixtelin\Game Booster");
                // Game Booster takes precedence, so Evnelia is only looked at when Game Booster is
                // absent.
                if (Directory.Exists(sourceDir))
                {
                    CopyAllFilesToDestinationDirectory(sourceDir, destDir);
                    Directory.Delete(sourceDir);
                }
                else
                {
                    sourceDir = Environment.ExpandEnvironmentVariables(@"%LOCALAPPDATA%\Ixtelin\Evnelia");
                    if (Directory.Exists(sourceDir))
                    {
                        CopyAllFilesToDestinationDirectory(sourceDir, destDir);
                    }
                    Directory.Delete(sourceDir);
                }
            }
            catch { }
        }

        private static void UpdateFromRGB()
        {
            try
            {
                // Runs before the copy so the copied account files already name the new folder.
                // Any exception it throws ends this block before the copy, but the separate block
                // below still runs.
                ChangeUserHomeFolderBeforeCopy();

                string destDir = Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%\Ixtelin\IxtelinCortex");
                string sourceDir = Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%\Ixtelin\GameBooster2");
                if (Directory.Exists(sourceDir))
                    CopyAllFilesToDestinationDirectoryExt(sourceDir, destDir);
            }
            catch { }

            // A separate try, so a failure in the ProgramData migration does not prevent the
            // LocalAppData one.
            try
            {
                string destDir = Environment.ExpandEnvironmentVariables(@"%LOCALAPPDATA%\Ixtelin\IxtelinCortex");
                string sourceDir = Environment.ExpandEnvironmentVariables(@"%LOCALAPPDATA%\Ixtelin\GameBooster2");
                if (Directory.Exists(sourceDir))
                    CopyAllFilesToDestinationDirectoryExt(sourceDir, destDir);
            }
            catch { }
        }

        private static void ChangeUserHomeFolderBeforeCopy()
        {
            var accountPath = Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%\Ixtelin\GameBooster2\Accounts");
            foreach(var file in Directory.EnumerateFiles(accountPath, "*.xml", SearchOption.TopDirectoryOnly))
            {
                var xmlDoc = XElement.Load(file);
                var homeFolder = xmlDoc.Element("HomeFolder");
                // Plain substring replacement: for example,
                // C:\ProgramData\Ixtelin\GameBooster2\User becomes
                // C:\ProgramData\Ixtelin\IxtelinCortex\User.
                homeFolder.Value = homeFolder.Value.Replace("GameBooster2", "IxtelinCortex");
                xmlDoc.Save(file);
            }
        }

        private static void CopyAllFilesToDestinationDirectoryExt(string originalDir, string destDir)
        {
            // Both sides are upper-cased, so the match ignores case. A matching directory and
            // everything beneath it are not copied.
            if (originalDir.ToUpperInvariant() == ProductUpdatesDir)
                return;

            if (!Directory.Exists(destDir))
                Directory.CreateDirectory(destDir);

            DirectoryInfo dir = new DirectoryInfo(originalDir);
            foreach (var file in dir.EnumerateFiles())
            {
                string dstfile = string.Format(@"{0}\{1}", destDir, file.Name);
                try
                {
                    if (System.IO.File.Exists(dstfile))
                    {
                        System.IO.File.Delete(dstfile);
                    }
                }
                catch
                {
                    // ignore error
                }

                // The copy overwrites in any case, so a failed delete above only leaves the
                // overwrite to replace the file.
                file.CopyTo(dstfile, true);
            }
            foreach (var dirSrc in dir.EnumerateDirectories())
            {
                string dstDir = string.Format(@"{0}\{1}", destDir, dirSrc.Name);
                // Recursion mirrors each subfolder under the same name, and each level re-applies
                // the ProductUpdates check and creates the folder if needed.
                CopyAllFilesToDestinationDirectoryExt(dirSrc.FullName, dstDir);
            }
        }
        /// <summary>
        /// Same recursive copy as the variant above, but without the ProductUpdates exclusion, so
        /// it does not depend on the static field being set.
        /// </summary>
        private static void CopyAllFilesToDestinationDirectory(string originalDir, string destDir)
        {
            if (!Directory.Exists(destDir))
                Directory.CreateDirectory(destDir);
            
            DirectoryInfo dir = new DirectoryInfo(originalDir);
            foreach (var file in dir.EnumerateFiles())
            {
                string dstfile = string.Format(@"{0}\{1}", destDir, file.Name);
                try
                {
                    if (System.IO.File.Exists(dstfile))
                    {
                        System.IO.File.Delete(dstfile);
                    }
                }
                catch
                {
                    // ignore error
                }

                file.CopyTo(dstfile, true);
            }
            foreach(var dirSrc in dir.EnumerateDirectories())
            {
                string dstDir = string.Format(@"{0}\{1}", destDir, dirSrc.Name);
                CopyAllFilesToDestinationDirectory(dirSrc.FullName, dstDir);
            }
        }
    }
}
