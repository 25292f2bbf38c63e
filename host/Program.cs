// Console start of the game: `dotnet run --project host`, typed input on stdin, changed texts printed each frame.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Environment.CurrentDirectory, "save");
            bool fast = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) dataDir = args[++i];
                else if (args[i] == "--fast") fast = true;
            }
            Directory.CreateDirectory(dataDir);
            GameHost.Boot(dataDir);

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            var pending = new System.Collections.Generic.Queue<string>();
            int idleFrames = 0;
            float waitUntil = 0;
            while (!Application.isQuitting)
            {
                if (pending.Count == 0 && lines.TryTake(out var l))
                {
                    if (l.StartsWith("/")) GameHost.RunConsoleCommand(l.Substring(1));
                    else if (l.StartsWith("<wait ") && l.EndsWith(">") && float.TryParse(l[6..^1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var secs)) waitUntil = Time.unscaledTime + secs;
                    else foreach (var t in GameHost.Tokens(l)) pending.Enqueue(t);
                }
                if (pending.Count > 0 && Time.unscaledTime >= waitUntil) GameHost.Feed(pending.Dequeue());
                EngineLoop.Step();
                TextPrinter.PrintChanged();
                if (lines.IsCompleted && pending.Count == 0 && Time.unscaledTime >= waitUntil)
                {
                    if (++idleFrames > 180) break;
                }
                else idleFrames = 0;
                if (!fast) Thread.Sleep(TimeSpan.FromSeconds(EngineLoop.FrameLength));
            }
            return 0;
        }
    }
}
