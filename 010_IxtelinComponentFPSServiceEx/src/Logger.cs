using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Ixtelin.Component.FPSServiceEx
{
    /// <summary>
    ///     A debug log: one file per start, named by the log name and the time, in the given
    ///     folder under the program's folder, keeping the newest fileCount files.
    /// </summary>
    public class Logger : IDisposable
    {
        private StreamWriter _writer;

        public bool InitializeLog(string logName, string extension, int fileCount, string dir)
        {
            try
            {
                var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir.Replace('\\', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(folder);
                foreach (var old in Directory.GetFiles(folder, logName + "*" + extension).OrderByDescending(f => f).Skip(Math.Max(fileCount - 1, 0)))
                    File.Delete(old);
                Dispose();
                _writer = new StreamWriter(Path.Combine(folder, logName + DateTime.Now.ToString("_yyyyMMdd_HHmmss") + extension)) { AutoFlush = true };
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Log(string text)
        {
            lock (this)
                _writer?.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + text);
        }

        public void Dispose()
        {
            lock (this)
            {
                _writer?.Dispose();
                _writer = null;
            }
        }
    }

    /// <summary>Hands each line written to the debug output on to a delegate.</summary>
    public class DelegateTraceListener : TraceListener
    {
        private readonly Action<string> _write;

        public DelegateTraceListener(Action<string> write)
        {
            _write = write;
        }

        public override void Write(string message) => _write(message);

        public override void WriteLine(string message) => _write(message);
    }
}
