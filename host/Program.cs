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
            // The data directory is GAME_DATA_DIR when set, else "save" under the working
            // directory; a --data argument replaces either.
            var dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Environment.CurrentDirectory, "save");
            bool fast = false;
            for (int i = 0; i < args.Length; i++)
            {
                // A trailing --data with no value is skipped, since the bounds check keeps
                // args[++i] in range.
                if (args[i] == "--data" && i + 1 < args.Length) dataDir = args[++i];
                else if (args[i] == "--fast") fast = true;
                else if (args[i] == "--debug-console") Environment.SetEnvironmentVariable("GAME_DEBUG_CONSOLE", "1");
            }
            Directory.CreateDirectory(dataDir);

            // Stdin lines queue here from a background thread, so frames never block on input;
            // when input ends the queue is marked complete.
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            GameHost.Boot(dataDir);

            var pending = new System.Collections.Generic.Queue<string>();
            int idleFrames = 0;
            float waitUntil = 0;
            while (!Application.isQuitting)
            {
                // A frame runs before any input, as the first screen shows before the player can type.
                EngineLoop.Step();
                TextPrinter.PrintChanged();
                if (Time.unscaledTime >= waitUntil)
                {
                    // A new line is taken only after every token of the previous one has been fed,
                    // one token per frame.
                    if (pending.Count == 0 && lines.TryTake(out var l))
                    {
                        // A line such as "<wait 1.5>" holds feeding for 1.5 seconds of unscaled
                        // time; if the inner text fails to parse as an invariant-culture float,
                        // the line is tokenized like typing.
                        if (l.StartsWith("/")) GameHost.RunConsoleCommand(l.Substring(1));
                        else if (l.StartsWith("<wait ") && l.EndsWith(">") && float.TryParse(l[6..^1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var secs)) waitUntil = Time.unscaledTime + secs;
                        else foreach (var t in GameHost.Tokens(l)) pending.Enqueue(t);
                    }
                    // The time is checked again because the line just read may have set a wait.
                    if (pending.Count > 0 && Time.unscaledTime >= waitUntil) GameHost.Feed(pending.Dequeue());
                }
                if (lines.IsCompleted && pending.Count == 0 && Time.unscaledTime >= waitUntil)
                {
                    // Once input is done and nothing is queued or waiting, 181 such frames in a
                    // row end the loop; any other frame resets the count.
                    if (++idleFrames > 180) break;
                }
                else idleFrames = 0;
                // Without --fast each frame sleeps EngineLoop.FrameLength seconds.
                if (!fast) Thread.Sleep(TimeSpan.FromSeconds(EngineLoop.FrameLength));
            }
            // The end of the input closes the game, as closing its window would.
            if (!Application.isQuitting) Application.Quit();
            return 0;
        }
    }
}
