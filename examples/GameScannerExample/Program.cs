// Example: builds a scanned game list from the arguments (name and launch exe of each game),
// turns it into bytes and back through Common, and prints the games that came back.
using System;
using System.Collections.Generic;
using Ixtelin.GameScannerCommon;

namespace GameScannerExample
{
    static class Program
    {
        static void Main(string[] args)
        {
            var list = new ScannedGameSignatureList { ScanCompleted = true, GameSignatureList = new List<GameSignature>() };
            for (int i = 0; i + 1 < args.Length; i += 2)
                list.GameSignatureList.Add(new GameSignature { DisplayName = args[i], LaunchExe = args[i + 1] });

            var bytes = Common.SerializeObject2Bytes(typeof(ScannedGameSignatureList), list);
            Console.WriteLine($"serialized: {bytes.Length} bytes");
            var back = (ScannedGameSignatureList)Common.DeserializeBytes2Object(typeof(ScannedGameSignatureList), bytes);
            Console.WriteLine($"scan completed: {back.ScanCompleted}");
            foreach (var game in back.GameSignatureList)
                Console.WriteLine($"game: {game.DisplayName} ({game.LaunchExe})");
        }
    }
}
