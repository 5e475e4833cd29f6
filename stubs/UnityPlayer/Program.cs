// The start: stand-in for the Unity player. `dotnet run --project stubs/UnityPlayer -- [--data DIR]`
// opens the Loading scene and reads one command a line from standard input (see Player.cs).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = "player-data";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else { Console.Error.WriteLine("usage: UnityPlayer [--data DIR]"); return 2; }
            }

            // The backend replacement on this machine unless API_URL says otherwise.
            if (Environment.GetEnvironmentVariable("API_URL") == null)
                Environment.SetEnvironmentVariable("API_URL", "http://127.0.0.1:5080/api/v1.0/");

            var lines = new BlockingCollection<string>();
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();

            var player = Player.Start(data, fast: false);
            while (true)
            {
                if (lines.TryTake(out var line))
                {
                    if (!player.Run(line)) break;
                    player.Frames(1);   // no two taps fall in one frame
                }
                else if (lines.IsCompleted) break;
                else player.Frames(1);
            }
            Engine.Quit();
            return 0;
        }
    }
}
