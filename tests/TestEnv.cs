using System;
using System.IO;
using System.Reflection;
using Xunit;

// The tests change the process's environment and current directory: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class TestEnv
    {
        public static string NewDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "ixt" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // Starts a program's Main as `mono Program.exe args` would.
        public static void RunMain(string assembly, params string[] args)
        {
            Assembly.Load(assembly).EntryPoint.Invoke(null, new object[] { args });
        }
    }
}
