using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : EngineTest
    {
        [Fact]
        public void EscapeTypedOnTheHostQuitsThroughQuitGameOnKeypress()
        {
            new GameObject("quit").AddComponent<QuitGameOnKeypress>();
            EngineLoop.Step();
            Assert.False(Application.isQuitting);
            foreach (var t in GameHost.Tokens("ab<escape>")) GameHost.Feed(t);
            EngineLoop.Step();
            Assert.True(Application.isQuitting);
        }

        [Fact]
        public void DetectInputLogsEachTypedCharacterAfterItStarted()
        {
            var logged = new List<string>();
            Application.LogCallback log = (c, s, t) => logged.Add(c);
            Application.logMessageReceived += log;
            try
            {
                new GameObject("detect").AddComponent<DetectInput>();
                foreach (var t in GameHost.Tokens("x")) GameHost.Feed(t);
                EngineLoop.Step();
                EngineLoop.Step();
                GameHost.Feed("y");
                EngineLoop.Step();
            }
            finally { Application.logMessageReceived -= log; }
            Assert.Equal(new[] { "y" }, logged);
        }
    }
}
