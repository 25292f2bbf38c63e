using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// Each test starts from a clean stand-in engine with its own data folder.
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        /// What game code threw into the frame's input and event calls: the engine logs it and goes on, as Unity does; the test fails on it unless it takes it out.
        protected readonly List<string> Thrown = new List<string>();
        readonly Application.LogCallback recordThrown;

        protected EngineTest()
        {
            EngineLoop.Reset();
            Resources.ClearCache();
            Directory.CreateDirectory(DataDir);
            Application.SetPersistentDataPath(DataDir);
            Application.logMessageReceived += recordThrown = (c, _, t) => { if (t == LogType.Exception && c.Contains("EngineLoop.Raise")) Thrown.Add(c); };
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            Application.logMessageReceived -= recordThrown;
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
            Assert.Empty(Thrown);
        }

        protected static void Step(int frames = 1) => EngineLoop.Step(frames);
        protected static void Wait(float seconds) => EngineLoop.StepSeconds(seconds);

        /// Steps frames until the condition holds or the game time runs out; returns the condition.
        protected static bool WaitUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition() && Time.unscaledTime < end) EngineLoop.Step();
            return condition();
        }

        /// Types text as the host feeds it (characters and `<key>` tokens), one token a frame.
        protected static void Type(string text)
        {
            foreach (var token in GameHost.Tokens(text)) { GameHost.Feed(token); EngineLoop.Step(); }
        }

        /// Types the word a word object shows.
        protected static void TypeWord(Core.Words.WordObject word) => Type(word.Word.primaryText);
    }

    /// A test that starts the game the way the host does: hooks, prefabs, scenes, main menu.
    public abstract class GameTest : EngineTest
    {
        protected GameTest()
        {
            GameHost.Boot(DataDir);
            Step(2);
        }

        /// The texts the host would show now.
        protected static List<string> VisibleTexts() => TMP_Text.Live.Where(TextPrinter.IsVisible).Select(t => t.GetParsedText().Trim()).ToList();

        protected static bool Shows(string text) => VisibleTexts().Any(t => string.Equals(t, text, StringComparison.OrdinalIgnoreCase));
    }
}
