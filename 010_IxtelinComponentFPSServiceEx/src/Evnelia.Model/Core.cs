using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Ixtelin.Evnelia.Model.Core
{
    /// <summary>A game the host knows: how it is launched and where the FPS monitor watches it.</summary>
    public class Game
    {
        public string Name { get; set; }

        public int Category { get; set; }

        public string LaunchExe { get; set; }

        public List<string> LauncherHelper { get; set; } = new List<string>();

        public string MonitorWorkPath { get; set; }
    }

    /// <summary>
    ///     A game whose process is not its launcher: Name lists launcher names (';'), Type says how
    ///     MapPath maps to the monitored paths ("add", "replace" or "replaceEx").
    /// </summary>
    public class GameProcess
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        [XmlAttribute]
        public string MapPath { get; set; }
    }

    /// <summary>The host's SpecialGameProcesses.xml.</summary>
    [XmlRoot("SpecialGameProcesses")]
    public class SpecialGameProcesses : List<GameProcess>
    {
    }
}

namespace Ixtelin.WPF.Library.Helper
{
    public static class XmlHelper
    {
        public static T DeserializeFromFile<T>(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}

namespace Ixtelin.WPF.Library.MVVM.Threading
{
    /// <summary>Runs work on the WPF dispatcher of the application.</summary>
    public static class DispatcherHelper
    {
        public static System.Windows.Threading.Dispatcher UIDispatcher =>
            System.Windows.Application.Current?.Dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher;

        /// <summary>Runs the action now when on the UI thread (or when there is no application), else queues it there.</summary>
        public static void CheckBeginInvokeAsyncOnUI(System.Action action)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.BeginInvoke(action);
        }
    }
}
