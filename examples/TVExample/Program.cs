// Example: creates a live stream on the TV service given as the argument (the stand-in
// stubs/TVServer on this machine) and prints what came back.
using System;
using GarneVel;

namespace TVExample
{
    static class Program
    {
        static void Main(string[] args)
        {
            ITVService service = new IxtelinTVService("example-token", args.Length > 0 ? args[0] : "http://localhost:8089", "client-42");
            var result = service.CreateStream("Friday raid", "rpg", "Raid night with the guild").Result;
            Console.WriteLine($"result: {result.Result} {result.StatusMsg}");
            if (result.Data != null)
                Console.WriteLine($"stream {result.Data.streaming_id}: {result.Data.protocl} {result.Data.endpoint} port {result.Data.port}, key {result.Data.auth}");
        }
    }
}
