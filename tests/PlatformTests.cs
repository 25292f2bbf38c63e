using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Core.Dish;
using FMOD.Studio;
using FMODUnity;
using Host;
using Newtonsoft.Json.Linq;
using Steamworks;
using TMPro;
using Unity.Services.RemoteConfig;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// Stats and leaderboards, Twitch, Steam and sound, as the host starts them (online parts against the stand-in server).
    public class PlatformTests : GameTest
    {
        static readonly string[] Settings = { "UNITY_REMOTE_CONFIG_PATH", "STANDIN_HTTP_HOSTS", "TWITCH_CHAT_ADDRESS" };
        StandInServer.Server server;
        readonly ConcurrentQueue<string> chat = new ConcurrentQueue<string>();

        public override void Dispose()
        {
            base.Dispose();
            server?.Stop();
            foreach (var s in Settings) Environment.SetEnvironmentVariable(s, null);
        }

        /// Starts the stand-in server and the game again with its settings and a remote config, as a player would start both.
        void StartOnline(string config, string secret = null, string data = null)
        {
            server = StandInServer.Server.Start(0, 0, "streamer", secret, data);
            server.Said += chat.Enqueue;
            var web = "http://127.0.0.1:" + server.HttpPort;
            File.WriteAllText(Path.Combine(DataDir, "config.json"), config);
            Environment.SetEnvironmentVariable("UNITY_REMOTE_CONFIG_PATH", Path.Combine(DataDir, "config.json"));
            // The leaderboard's address (127.0.0.1:8090 in its data) is pointed at this server's port too.
            Environment.SetEnvironmentVariable("STANDIN_HTTP_HOSTS", $"id.twitch.tv={web};api.twitch.tv={web};127.0.0.1={web}");
            Environment.SetEnvironmentVariable("TWITCH_CHAT_ADDRESS", "127.0.0.1:" + server.ChatPort);
            Restart();
        }

        /// Closes the game and starts it again on the same data folder (the closed game's remote-config listeners go with it).
        void Restart()
        {
            Application.Quit();
            typeof(RemoteConfigService).GetField("FetchCompleted", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(RemoteConfigService.Instance, null);
            GameHost.Boot(DataDir);
            Step(2);
        }

        /// Opens the first level of the first restaurant as its book and detail screen do, and skips its intro.
        static void PlayFirstLevel()
        {
            SingletonSO<SettingManager>.I.enableTutorial.Value = false;
            var global = SingletonSO<GlobalRef>.I;
            global.CurrentProgression = global.levelProgressions.levelProgressions[0];
            global.PlayLevel(global.CurrentProgression.GetLevel(0));
            Assert.True(WaitUntil(() => Shows("skip")));
            Type("skip");
            Assert.True(WaitUntil(() => UnityEngine.Object.FindObjectsOfType<CustomerGroup>().Any(g => g.CountdownEnabled)));
        }

        /// Types the word on the meat station while a customer waits, then wins the shift and skips the outro.
        static void CookOnceAndWin()
        {
            var meat = UnityEngine.Object.FindObjectsOfType<ItemPicker>().First(p => p.name == "Meat");
            Type(meat.wordObject.Word.GetAllPermutations().First());
            Wait(2);
            DebugConsoleCommands.win();
            Assert.True(WaitUntil(() => Shows("skip")));
            Type("skip");
        }

        static string Json(object o) => JToken.FromObject(o).ToString();

        [Fact]
        public void J18_AWonShiftShowsItsStatsAndLeaderboardsAndItsEntryReachesTheGlobalBoardAtTheNextStart()
        {
            var lastMonth = DateTime.Parse(GlobalLeaderboard.GetCurrentMonthRange().start).AddDays(3).ToString("o");
            var board = Path.Combine(DataDir, "board.json");
            File.WriteAllText(board, Json(Enumerable.Range(0, 100).Select(i => new { playerId = "p" + i, completeTime = 20000 + 100 * i, wpm = 10 + i,
                restaurant = 0, level = 0, language = "English", difficulty = "Normal", createdAt = lastMonth })));
            StartOnline(Json(new { LEADERBOARD_SECRET = "s3", LEADERBOARD_VIEW = true, LEADERBOARD_VIEW_COUNT = 0, LEADERBOARD_SEND_INTERVAL = 0 }), "s3", board);
            PlayFirstLevel();
            CookOnceAndWin();

            // The WPM histogram of last month's global scores (10..109, in buckets of 10) is drawn next to the friends' list.
            IEnumerable<string> Labels() => UnityEngine.Object.FindObjectsOfType<LeaderboardUI>().Where(b => b.name == "WPM leaderboard")
                .SelectMany(b => b.GetComponentsInChildren<TMP_Text>()).Where(t => t.name == "bar label" && TextPrinter.IsVisible(t)).Select(t => t.text);
            Assert.True(WaitUntil(() => Labels().Any()));
            Assert.Equal(new[] { "10", "30", "50", "70", "90" }, Labels());
            var stats = VisibleTexts().Single(t => t.Contains("Accuracy"));
            Assert.Matches(@"WPM [1-9]", stats);
            Assert.Contains("Accuracy 100.0", stats);
            Assert.True(Shows("Player"));

            var entry = Assert.Single(SingletonSO<SavingManager>.I.saveData.SavedEntries);
            Assert.True(entry.wpm > 0 && entry.completeTime > 0);
            Restart();
            Assert.True(WaitUntil(() => File.ReadAllText(board).Contains(entry.uuid), 120));
            Assert.True(WaitUntil(() => SingletonSO<SavingManager>.I.saveData.SavedEntries.Count == 0));
        }

        [Fact]
        public void J27_SigningInToTwitchLetsViewersSendRatsWithTheirWordAndTheBotAnnouncesTheLevel()
        {
            StartOnline(Json(new { TWITCH_SECRET = "bot-token", LEADERBOARD_VIEW = false }));
            Type("start");
            Wait(1);
            Type("settings");
            Wait(1);
            Type("stream");
            Type("chat mice");
            Type("connect");
            Assert.True(WaitUntil(() => SingletonSO<SavingManager>.I.saveData.State.ContainsKey("twitchCode"), 120));
            Assert.True(File.Exists(Path.Combine(DataDir, "tcsSave.sav")) || WaitUntil(() => File.Exists(Path.Combine(DataDir, "tcsSave.sav"))));

            PlayFirstLevel();
            Assert.True(WaitUntil(() => chat.Contains("#streamer examplegamebot: @streamer currently playing on level Level1_1 on Normal difficulty"), 120));
            server.Say("Viewer", "!rat cheese");
            Assert.True(WaitUntil(() => UnityEngine.Object.FindObjectsOfType<Rat>().Any(r => r.wordObject.Word?.primaryText == "cheese"), 60));
            Assert.True(Shows("cheese"));
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void AChatCommandIsRefusedOutsideARestaurantOrWithChatMiceOff(bool chatMice, bool inRestaurant)
        {
            var command = Resources.LoadAll<GameCommand>("Commands").Single(c => c.commandString == "!rat");
            SingletonSO<SettingManager>.I.enableTwitchMouse.Value = chatMice;
            if (inRestaurant) PlayFirstLevel();
            Assert.False(command.CheckValidUsage());
        }

        [Fact]
        public void J28_SteamGetsTheWordsTypedAndTheFirstPerfectAchievement()
        {
            SteamUserStats.ResetAllStats(true);
            PlayFirstLevel();
            CookOnceAndWin();
            Assert.True(WaitUntil(() => SteamUserStats.GetAchievement(nameof(Achievement.FirstPerfect), out var got) && got));
            Assert.True(SteamUserStats.GetStat(nameof(SteamStats.WordTyped), out var typed));
            Assert.True(typed > 0);
            Assert.Equal(((UnityAtoms.BaseAtoms.IntVariable)Prefabs.SteamAtoms[nameof(SteamStats.WordTyped)]).Value, typed);
            Assert.True(SteamUserStats.GetStat(nameof(SteamStats.StarChapter1), out var stars) && stars == 3);
        }

        static int Playing(string path)
        {
            RuntimeManager.GetEventDescription(RuntimeManager.PathToEventReference(path)).getInstanceCount(out var n);
            return n;
        }

        [Fact]
        public void J29_TheMenuPlaysItsMusicAndTheMusicRowTurnsTheMusicBusDown()
        {
            Assert.True(WaitUntil(() => Playing("event:/BGM/UI/MainMenu") == 1));
            RuntimeManager.GetBus("bus:/BGM").getVolume(out var before);
            Type("start");
            Wait(1);
            Type("settings");
            Wait(1);
            Type("music<leftArrow>");
            RuntimeManager.GetBus("bus:/BGM").getVolume(out var after);
            Assert.Equal(before - 0.1f, after, 3);
            Assert.Equal(after, PlayerPrefs.GetFloat("bgmVolume"), 3);
            // A story's audio commands: a narrative track replaces the menu music, ambience and effects play.
            Command.AudioCommand.PlayBGM("Dramatic");
            Command.AudioCommand.PlayAmbience("/Gameplay/Crowd");
            Command.AudioCommand.PlaySFX("/UI/Success");
            Step();
            Assert.Equal((0, 1, 1, 1), (Playing("event:/BGM/UI/MainMenu"), Playing("event:/BGM/Narrative/Dramatic"), Playing("event:/Ambience/Gameplay/Crowd"), Playing("event:/SFX/UI/Success")));
        }

        [Fact]
        public void AmbienceStopsWhenEveryPlayHasBeenStoppedAndMusicResumesWhereItWasLeft()
        {
            var audio = SingletonSO<AudioManager2>.I;
            audio.PlayAmbience("Gameplay/Crowd");
            audio.PlayAmbience("Gameplay/Crowd");
            audio.StopAmbience("Gameplay/Crowd");
            Step(2);
            Assert.Equal(1, Playing("event:/Ambience/Gameplay/Crowd"));
            audio.StopAmbience("Gameplay/Crowd");
            Step(2);
            Assert.Equal(0, Playing("event:/Ambience/Gameplay/Crowd"));

            Wait(2);
            audio.bgmInstance.getTimelinePosition(out var left);
            audio.PlayBGM("Narrative/Noir");
            Wait(1);
            audio.PlayBGM(SoundEvent.BGM.UI.MainMenu);
            audio.bgmInstance.getTimelinePosition(out var resumed);
            Assert.InRange(resumed, left, left + 50);
        }
    }
}
