// The start: does what Unity does when the game starts (hooks, first scene, frame loop), on the stand-in engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Host
{
    public static class GameHost
    {
        public static Assembly GameAssembly => Assembly.Load("Game");

        /// Points the save and settings at a folder, builds prefabs and scenes, and runs the start-up hooks.
        public static void Boot(string dataDir)
        {
            EngineLoop.Reset();
            Resources.ClearCache();
            Application.SetPersistentDataPath(dataDir);
            Prefabs.Build();
            // The debug console is off in a release build; GAME_DEBUG_CONSOLE=1 turns it on.
            if (Environment.GetEnvironmentVariable("GAME_DEBUG_CONSOLE") == "1") SingletonSO<GlobalRef>.I.HasDebugConsole.Value = true;
            Scenes.Register();
            RunHooks(RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad);
            Scenes.LoadFirst();
            RunHooks(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        static void RunHooks(params RuntimeInitializeLoadType[] types)
        {
            var hooks = GameAssembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(x => x.a != null).ToList();
            foreach (var type in types)
                foreach (var (m, _) in hooks.Where(x => x.a.loadType == type))
                {
                    try { m.Invoke(null, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
        }

        /// Feeds one piece of typed input: a character, `<keyName>` for a press of an Input System key,
        /// `<keyName down>` and `<keyName up>` to hold a key down and let it go.
        public static void Feed(string token)
        {
            var name = token.Length > 2 && token[0] == '<' && token[^1] == '>' ? token[1..^1] : null;
            if (name != null && name.EndsWith(" down") && Enum.TryParse<Key>(name[..^5], true, out var held)) Keyboard.current.Hold(held);
            else if (name != null && name.EndsWith(" up") && Enum.TryParse<Key>(name[..^3], true, out var lifted)) Keyboard.current.Release(lifted);
            else if (name != null && Enum.TryParse<Key>(name, true, out var key)) Keyboard.current.Press(key);
            else foreach (var ch in token) Keyboard.current.Type(ch);
        }

        /// Sends a line to the debug console's command line, as the console window would.
        public static void RunConsoleCommand(string line)
        {
            if (IngameDebugConsole.DebugLogManager.Instance) IngameDebugConsole.DebugLogConsole.ExecuteCommand(line);
            else Debug.LogWarning("No debug console in this build: " + line);
        }

        /// Splits a line of typed input into characters and `<key>` (`<key down>`, `<key up>`) tokens.
        public static IEnumerable<string> Tokens(string line)
        {
            for (int i = 0; i < line.Length; i++)
            {
                int end = line[i] == '<' ? line.IndexOf('>', i) : -1;
                if (end > i + 1 && !System.Text.RegularExpressions.Regex.Replace(line.Substring(i + 1, end - i - 1), " (down|up)$", "").Contains(' ')) { yield return line.Substring(i, end - i + 1); i = end; }
                else yield return line[i].ToString();
            }
        }
    }
}
