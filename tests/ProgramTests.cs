using System;
using System.IO;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    public class UserProfileDataUpdaterTests
    {
        const string Updater = "Ixtelin.Evnelia.UserProfileDataUpdater";

        static void SetFolders()
        {
            var root = TestEnv.NewDir();
            Environment.SetEnvironmentVariable("LOCALAPPDATA", Path.Combine(root, "local"));
            Environment.SetEnvironmentVariable("PROGRAMDATA", Path.Combine(root, "data"));
        }

        static string Expand(string path) => Environment.ExpandEnvironmentVariables(path);

        [Theory]
        [InlineData("UpdateFromRGB")]
        [InlineData("UpdateFromOldIxtelinCortex")]
        public void UpdateFromRGB_CopiesGameBooster2AndRewritesHomeFolder(string productCode)
        {
            SetFolders();
            var accounts = Expand(@"%PROGRAMDATA%\Ixtelin\GameBooster2\Accounts");
            Directory.CreateDirectory(accounts);
            new XElement("Account", new XElement("HomeFolder", @"C:\ProgramData\Ixtelin\GameBooster2\u1")).Save(Path.Combine(accounts, "u1.xml"));
            var local = Expand(@"%LOCALAPPDATA%\Ixtelin\GameBooster2\Cache");
            Directory.CreateDirectory(local);
            File.WriteAllText(Path.Combine(local, "c.txt"), "cache");

            TestEnv.RunMain(Updater, productCode);

            var moved = XElement.Load(Expand(@"%PROGRAMDATA%\Ixtelin\IxtelinCortex\Accounts\u1.xml"));
            Assert.Equal(@"C:\ProgramData\Ixtelin\IxtelinCortex\u1", moved.Element("HomeFolder").Value);
            Assert.Equal("cache", File.ReadAllText(Expand(@"%LOCALAPPDATA%\Ixtelin\IxtelinCortex\Cache\c.txt")));
        }

        [Fact]
        public void UpdateFromGBOrIxtelinLauncher_CopiesGameBoosterOrEvnelia()
        {
            SetFolders();
            var gb = Expand(@"%LOCALAPPDATA%\Ixtelin\Game Booster");
            Directory.CreateDirectory(gb);
            File.WriteAllText(Path.Combine(gb, "gb.txt"), "gb");

            TestEnv.RunMain(Updater, "UpdateFromGBOrIxtelinLauncher");
            Assert.Equal("gb", File.ReadAllText(Expand(@"%LOCALAPPDATA%\Ixtelin\IxtelinCortex\gb.txt")));

            SetFolders();
            var ev = Expand(@"%LOCALAPPDATA%\Ixtelin\Evnelia\Sub");
            Directory.CreateDirectory(ev);
            File.WriteAllText(Path.Combine(ev, "e.txt"), "e");

            TestEnv.RunMain(Updater, "UpdateFromGBOrIxtelinLauncher");
            Assert.Equal("e", File.ReadAllText(Expand(@"%LOCALAPPDATA%\Ixtelin\IxtelinCortex\Sub\e.txt")));
        }

        [Fact]
        public void UnknownCode_ChangesNothing()
        {
            SetFolders();
            var gb = Expand(@"%LOCALAPPDATA%\Ixtelin\Game Booster");
            Directory.CreateDirectory(gb);

            TestEnv.RunMain(Updater, "Other");

            Assert.True(Directory.Exists(gb));
            Assert.False(Directory.Exists(Expand(@"%LOCALAPPDATA%\Ixtelin\IxtelinCortex")));
        }
    }

    public class MGLReviseAssistantTests
    {
        static bool RunOn(string version)
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ixtelin", "GameScanner");
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, "MasterGameList.xml");
            new XElement("GameSignatureList", new XElement("GameListInfo", new XElement("Version", version))).Save(file);
            TestEnv.RunMain("Ixtelin.Evnelia.MGLReviseAssistant");
            var kept = File.Exists(file);
            File.Delete(file);
            return kept;
        }

        [Fact]
        public void DeletesOnlyUpTo1_0_37()
        {
            Assert.False(RunOn("1.0.36"));
            Assert.False(RunOn("1.0.37"));
            Assert.True(RunOn("1.0.38"));
        }
    }
}
