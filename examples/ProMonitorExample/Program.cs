// Example: two monitors for two MAC addresses of one client, against the control server given as
// the argument (the stand-in stubs/ControlServer on this machine). The first claims the premium
// feature, then the second claims it, and the first hears of it through ProOccupiedEvent.
using System;
using System.Threading;
using RestrictionsChannel;

namespace ProMonitorExample
{
    static class Program
    {
        static void Main(string[] args)
        {
            var server = args.Length > 0 ? args[0] : "http://localhost:8090";
            var occupied = new ManualResetEvent(false);
            var first = Monitor(server, "00-11-22-33-44-55", occupied);
            var second = Monitor(server, "66-77-88-99-AA-BB", occupied);

            first.UsePro().Wait();
            Console.WriteLine("00-11-22-33-44-55 claimed the premium feature");
            Thread.Sleep(500);
            second.UsePro().Wait();
            Console.WriteLine("66-77-88-99-AA-BB claimed the premium feature");
            if (!occupied.WaitOne(5000))
                Console.WriteLine("no ProOccupiedEvent came");
            Thread.Sleep(500);
            first.UnusePro().Wait();
            second.UnusePro().Wait();
            Console.WriteLine("both gave it up");
        }

        static ProMonitor Monitor(string server, string macAddress, ManualResetEvent occupied)
        {
            var monitor = new ProMonitor();
            monitor.Init(server, "uuid-" + macAddress, "example-token", "client-42", macAddress);
            monitor.ProOccupiedEvent += (s, e) =>
            {
                Console.WriteLine($"{macAddress}: ProOccupiedEvent, another machine uses the premium feature");
                occupied.Set();
            };
            monitor.PrintLogEvent += (s, e) => Console.WriteLine($"{macAddress} log: {e.Message}");
            return monitor;
        }
    }
}
