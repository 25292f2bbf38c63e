/*
 * Drives the booted game through its platform services: leaderboard sends and fetches, Steam stats
 * and boards, Twitch sign-in and chat commands, and FMOD music and ambience. A second class adds
 * developer behaviours to objects and checks what each writes to stderr. Online tests call
 * StartOnline, which starts a local server, writes a remote-config file into DataDir, points the
 * game's HTTP hosts and chat address at the server through environment variables, and reboots the
 * game so the new boot sees them. Dispose undoes this in order: stream switches off, the base test
 * disposed, the server stopped, the variables cleared.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Core.Dish;
using FMODUnity;
using Host;
using Newtonsoft.Json.Linq;
using Steamworks;
using TMPro;
using Unity.Services.RemoteConfig;
using UnityEngine;
using Xunit;
using O = UnityEngine.Object;

namespace Tests
{
    /// Stats and leaderboards, Twitch, Steam and sound, as the host starts them (online parts against the stand-in server).
    public class PlatformTests : GameTest
    {
        /// <summary>
        /// These are every environment variable StartOnline sets; Dispose clears each so a later
        /// test in the same process does not inherit them.
        /// </summary>
        static readonly string[] Settings = { "UNITY_REMOTE_CONFIG_PATH", "STANDIN_HTTP_HOSTS", "TWITCH_CHAT_ADDRESS" };
        /// <summary>
        /// Stays null in offline tests, hence the null-conditional Stop in Dispose.
        /// </summary>
        StandInServer.Server server;
        /// <summary>
        /// Concurrent so the server's Said event can fill it from whichever thread raises it while
        /// the test thread polls it inside WaitForServer.
        /// </summary>
        readonly ConcurrentQueue<string> chat = new ConcurrentQueue<string>();

        public override void Dispose()
        {
            // Reset first, while the game is still up, so a test that turned streaming on does not
            // leak it into the next test's boot.
            NewPlayersStreamSettings();
            base.Dispose();
            server?.Stop();
            foreach (var s in Settings) Environment.SetEnvironmentVariable(s, null);
        }

        /// A new player's stream switches (the settings assets outlive a start of the game in this process).
        static void NewPlayersStreamSettings() => SingletonSO<SettingManager>.I.enableStreamIntegrations.Value = SingletonSO<SettingManager>.I.enableTwitchMouse.Value = false;

        /// Starts the stand-in server, then the game again with its settings and a remote config.
        void StartOnline(object config, string secret = null, string data = null)
        {
            // Ports 0 let the server choose, read back as HttpPort and ChatPort; secret is the
            // leaderboard secret it accepts, and data is the board file it serves and writes
            // accepted entries into.
            server = StandInServer.Server.Start(0, 0, "streamer", secret, data);
            server.Said += chat.Enqueue;
            var web = "http://127.0.0.1:" + server.HttpPort;
            // The config is written as JSON into the data directory and its path is passed through
            // UNITY_REMOTE_CONFIG_PATH.
            File.WriteAllText(Path.Combine(DataDir, "config.json"), Json(config));
            Environment.SetEnvironmentVariable("UNITY_REMOTE_CONFIG_PATH", Path.Combine(DataDir, "config.json"));
            // The leaderboard's address (127.0.0.1:8090 in its data) is pointed at this server's port too.
            Environment.SetEnvironmentVariable("STANDIN_HTTP_HOSTS", $"id.twitch.tv={web};api.twitch.tv={web};127.0.0.1={web}");
            // Chat uses the server's separate chat port, so lines the bot says come back through
            // Said into the chat queue.
            Environment.SetEnvironmentVariable("TWITCH_CHAT_ADDRESS", "127.0.0.1:" + server.ChatPort);
            NewPlayersStreamSettings();
            // Restart comes last, after every variable and file is in place, so the new boot sees
            // them.
            Restart();
        }

        /// Closes the game and starts it again on the same data (the closed game's remote-config listeners go).
        void Restart()
        {
            Application.Quit();
            // The private FetchCompleted field on the singleton service is set to null, which
            // drops every subscriber at once before the new boot adds its own.
            typeof(RemoteConfigService).GetField("FetchCompleted", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(RemoteConfigService.Instance, null);
            GameHost.Boot(DataDir);
            // Two frames are stepped so the booted scene has updated before the caller asserts.
            Step(2);
        }

        /// Steps frames while a reply from the server is awaited (in the menus, where game time does not matter).
        static bool WaitForServer(Func<bool> condition, double seconds = 20)
        {
            // Polls on wall-clock time, stepping a frame and sleeping 1 ms per turn. The condition
            // is checked once more at the end so a reply on the last turn still counts. It returns
            // false on timeout instead of asserting, which lets a caller assert that something
            // does not happen.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < seconds) { Step(); System.Threading.Thread.Sleep(1); }
            return condition();
        }

        /// <summary>
        /// Fails the test unless WaitUntil sees the condition within its limit, 30 by default.
        /// </summary>
        static void Until(Func<bool> condition, float seconds = 30) => Assert.True(WaitUntil(condition, seconds));

        /// <summary>
        /// JToken.FromObject turns anonymous objects into JSON whose keys are their property names.
        /// </summary>
        static string Json(object o) => JToken.FromObject(o).ToString();

        static SaveData Save => SingletonSO<SavingManager>.I.saveData;

        static void Menu(params string[] words)
        {
            // One frame is waited after each word so the screen it opens is up before the next
            // word is typed.
            foreach (var word in words) { Type(word); Wait(1); }
        }

        /// Opens the first level as its detail screen does, and skips its intro.
        static void PlayFirstLevel()
        {
            // Tutorials are off so the level opens without guided steps.
            SingletonSO<SettingManager>.I.enableTutorial.Value = false;
            var global = SingletonSO<GlobalRef>.I;
            // GetLevel is read from the progression, so it is set before PlayLevel.
            global.CurrentProgression = global.levelProgressions.levelProgressions[0];
            global.PlayLevel(global.CurrentProgression.GetLevel(0));
            Until(() => Shows("skip"));
            Type("skip");
            // Returns once some customer group's countdown runs, that is, a customer is waiting.
            Until(() => O.FindObjectsOfType<CustomerGroup>().Any(g => g.CountdownEnabled));
        }

        /// Types the meat station's word while a customer waits, wins the shift and skips the outro.
        static void CookOnceAndWin()
        {
            // Typing the first permutation the Meat picker's word accepts picks that item.
            Type(O.FindObjectsOfType<ItemPicker>().First(p => p.name == "Meat").wordObject.Word.GetAllPermutations().First());
            Wait(2);
            // The debug command ends the shift as won without serving every customer.
            DebugConsoleCommands.win();
            Until(() => Shows("skip"));
            Type("skip");
        }

        [Fact]
        public void AWonShiftShowsStatsAndBoardsAndSendsItsEntryAtTheNextStart()
        {
            // The date is three days after the start that GetCurrentMonthRange reports, so all
            // generated entries share one month range.
            var lastMonth = DateTime.Parse(GlobalLeaderboard.GetCurrentMonthRange().start).AddDays(3).ToString("o");
            var board = Path.Combine(DataDir, "board.json");
            // The level's entries at another difficulty draw no bars on this one's boards.
            File.WriteAllText(board, Json(Enumerable.Range(0, 200).Select(i => new { completeTime = 20000 + 100 * i, wpm = 10 + i, restaurant = 0, level = 0,
                language = "English", difficulty = i < 100 ? "Normal" : "Hard", createdAt = lastMonth })));
            // The board file holds 200 entries: completeTime 20000 to 39900 in steps of 100, and
            // wpm 10 to 209, with the first 100 (wpm 10 to 109) at Normal. The config and the
            // server share the secret s3.
            StartOnline(new { LEADERBOARD_SECRET = "s3", LEADERBOARD_VIEW = true, LEADERBOARD_VIEW_COUNT = 0, LEADERBOARD_SEND_INTERVAL = 0 }, "s3", board);
            // The fetch has landed once some month's list holds all 200 entries, Normal and Hard
            // alike.
            Assert.True(WaitForServer(() => Save.MonthlyLeaderboardData.Values.Any(m => m.Count == 200)));
            PlayFirstLevel();
            CookOnceAndWin();

            // Last month's global WPM scores (10..109) in buckets of 10, every other one labelled.
            IEnumerable<string> Labels() => O.FindObjectsOfType<LeaderboardUI>().Where(b => b.name == "WPM leaderboard")
                .SelectMany(b => b.GetComponentsInChildren<TMP_Text>()).Where(t => t.name == "bar label" && TextPrinter.IsVisible(t)).Select(t => t.text);
            Until(() => Labels().Any());
            // wpm 10 to 109 falls into ten buckets starting at 10, 20 and so on up to 100, and
            // labelling every other one leaves 10, 30, 50, 70 and 90.
            Assert.Equal(new[] { "10", "30", "50", "70", "90" }, Labels());
            // Single also fails if more than one visible text mentions Accuracy.
            var stats = VisibleTexts().Single(t => t.Contains("Accuracy"));
            Assert.Matches(@"WPM [1-9]", stats);
            Assert.Contains("Accuracy 100.0", stats);
            Assert.True(Shows("Player"));

            // The won shift left exactly one entry queued locally; it is sent only at the next
            // start.
            var entry = Assert.Single(Save.SavedEntries);
            Assert.True(entry.wpm > 0 && entry.completeTime > 0);
            // WordTyped is set to 1000 and a frame is stepped before the restart, so that value is
            // the one Steam keeps.
            var typed = (UnityAtoms.BaseAtoms.IntVariable)Prefabs.SteamAtoms[nameof(SteamStats.WordTyped)];
            typed.Value = 1000;
            Step();
            Restart();
            // The server writes accepted entries into the board file, so the uuid showing up there
            // proves the boot sent it; the local queue then empties.
            Assert.True(WaitForServer(() => File.ReadAllText(board).Contains(entry.uuid)));
            Until(() => Save.SavedEntries.Count == 0);

            // Steam kept its boards and achievements across the start: each level's time board gives that level's best.
            int Best(int level)
            {
                var global = SingletonSO<GlobalRef>.I;
                // Setting CurrentLevel picks which level's time board DownloadUserScore reads.
                global.CurrentLevel = (global.CurrentProgression = global.levelProgressions.levelProgressions[0]).GetLevel(level);
                var best = SingletonMB<SteamLeaderboard>.I.DownloadUserScore(SteamLeaderboard.LeaderboardType.Time, default, true);
                // The download is a task: frames are stepped until its awaiter completes, and then
                // GetResult reads it without blocking.
                Until(() => best.GetAwaiter().IsCompleted);
                return best.GetAwaiter().GetResult();
            }
            // Level 1 was never played, so its board gives 0, while level 0's best is the won
            // shift's time.
            Assert.Equal(0, Best(1));
            Assert.Equal(entry.completeTime, Best(0));
            // A new start's stat counts from 0 until Steam gives back the kept one.
            typed.Value = 0;
            PlayFirstLevel();
            // FirstPerfect was unlocked by the earlier win and is read straight from Steam.
            Until(() => SteamUserStats.GetAchievement(nameof(Achievement.FirstPerfect), out var got) && got);
            Until(() => typed.Value >= 1000);
        }

        [Fact]
        public void ARefusedSendStaysQueuedForTheNextStartAndAMonthFetchedWithAViewLimitIsKept()
        {
            var board = Path.Combine(DataDir, "board.json");
            // The board gets two entries, wpm 10 and 11, dated at the start of the month range.
            File.WriteAllText(board, Json(new[] { 10, 11 }.Select(wpm => new { completeTime = 9000, wpm, restaurant = 0, level = 0, createdAt = DateTime.Parse(GlobalLeaderboard.GetCurrentMonthRange().start).ToString("o") })));
            // One entry is queued and saved before the game restarts, so the boot finds it to
            // send.
            Save.AddEntry(new LeaderboardData { uuid = "queued", wpm = 7 });
            SingletonSO<SavingManager>.I.Save();
            var refused = false;
            // The refused send is detected from any log message that contains InsertBulk.
            Application.LogCallback log = (c, _, _) => refused |= c.Contains("InsertBulk");
            Application.logMessageReceived += log;
            // The handler is removed in finally, so it does not outlive the test even when the
            // wait fails.
            try
            {
                // The config's secret "wrong" differs from the server's s3.
                StartOnline(new { LEADERBOARD_SECRET = "wrong", LEADERBOARD_VIEW = true, LEADERBOARD_VIEW_COUNT = 1, LEADERBOARD_SEND_INTERVAL = 0 }, "s3", board);
                Assert.True(WaitForServer(() => refused));
            }
            finally { Application.logMessageReceived -= log; }
            Step(2);
            // The refused entry is still queued.
            Assert.Single(Save.SavedEntries);

            // Only the secret changes; the rewritten file at the same path is read on the next
            // boot.
            File.WriteAllText(Path.Combine(DataDir, "config.json"), Json(new { LEADERBOARD_SECRET = "s3", LEADERBOARD_VIEW = true, LEADERBOARD_VIEW_COUNT = 1, LEADERBOARD_SEND_INTERVAL = 0 }));
            Restart();
            // With LEADERBOARD_VIEW_COUNT 1, the fetched month keeps one of the board's two
            // entries.
            Assert.True(WaitForServer(() => File.ReadAllText(board).Contains("queued") && Save.MonthlyLeaderboardData.Values.Any(m => m.Count == 1)));
        }

        [Fact]
        public void AfterTwitchSignInViewersSendRatsAndTheBotAnnouncesTheLevel()
        {
            // TWITCH_SECRET is the bot's token; the leaderboard view is off.
            StartOnline(new { TWITCH_SECRET = "bot-token", LEADERBOARD_VIEW = false });
            Menu("start", "settings");
            Type("stream");
            Type("chat mice");
            Type("connect");
            // The private _client field holds the bot's chat client, and having one joined channel
            // shows it connected.
            var bot = typeof(TwitchIntegrationManager).GetField("_client", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.True(WaitForServer(() => Shows("streamer") && bot.GetValue(SingletonMB<TwitchIntegrationManager>.I) is TwitchLib.Unity.Client { JoinedChannels.Count: 1 }));
            // The sign-in code is kept in the save's State dictionary.
            Assert.True(Save.State.ContainsKey("twitchCode"));

            PlayFirstLevel();
            // The bot's announcement comes back with the channel and sender prefixed, as the
            // server reports it.
            Assert.True(WaitForServer(() => chat.Contains("#streamer examplegamebot: @streamer currently playing on level Level1_1 on Normal difficulty")));
            // A viewer's !rat command with a word should bring in a rat carrying that word.
            server.Say("Viewer", "!rat cheese");
            Assert.True(WaitForServer(() => O.FindObjectsOfType<Rat>().Any(r => r.wordObject.Word?.primaryText == "cheese")));
            Assert.True(Shows("cheese"));
        }

        [Fact]
        public void ConnectingAgainAfterAnUnfinishedSignInSignsInAndLoggingOutStopsChatCommands()
        {
            StartOnline(new { TWITCH_SECRET = "bot-token", LEADERBOARD_VIEW = false });
            Menu("start", "settings");
            Type("stream");
            Type("chat mice");
            // The first sign-in page is left unfinished: the browser does not reach the stand-in server.
            var hosts = Environment.GetEnvironmentVariable("STANDIN_HTTP_HOSTS");
            // The host mapping is cleared only around the first connect and restored before the
            // second.
            Environment.SetEnvironmentVariable("STANDIN_HTTP_HOSTS", null);
            Type("connect");
            Environment.SetEnvironmentVariable("STANDIN_HTTP_HOSTS", hosts);
            Type("connect");
            var bot = typeof(TwitchIntegrationManager).GetField("_client", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.True(WaitForServer(() => Shows("streamer") && bot.GetValue(SingletonMB<TwitchIntegrationManager>.I) is TwitchLib.Unity.Client { JoinedChannels.Count: 1 }));
            // After logout the same chat command must bring in no rat.
            Type("logout");
            PlayFirstLevel();
            server.Say("Viewer", "!rat cheese");
            // WaitForServer returns false after its 2-second limit, which is the expected outcome
            // here.
            Assert.False(WaitForServer(() => O.FindObjectsOfType<Rat>().Any(r => r.wordObject.Word?.primaryText == "cheese"), 2));
        }

        /// <summary>
        /// Each case lacks one precondition: chat mice off while in a restaurant, or chat mice on
        /// while still in the menu.
        /// </summary>
        [Theory, InlineData(false, true), InlineData(true, false)]
        public void AChatCommandIsRefusedOutsideARestaurantOrWithChatMiceOff(bool chatMice, bool inRestaurant)
        {
            SingletonSO<SettingManager>.I.enableTwitchMouse.Value = chatMice;
            if (inRestaurant) PlayFirstLevel();
            // Single also asserts that the Commands folder holds exactly one GameCommand.
            Assert.False(Resources.LoadAll<GameCommand>("Commands").Single().CheckValidUsage());
        }

        [Fact]
        public void SteamGetsWordsTypedAndFirstPerfect()
        {
            // The true argument resets achievements as well as stats, so the unlock below comes
            // from this shift.
            SteamUserStats.ResetAllStats(true);
            PlayFirstLevel();
            CookOnceAndWin();
            Until(() => SteamUserStats.GetAchievement(nameof(Achievement.FirstPerfect), out var got) && got);
            Assert.True(SteamUserStats.GetStat(nameof(SteamStats.WordTyped), out var typed) && typed > 0);
        }

        [Fact]
        public void TheTimeBoardsBestIsTheShiftsTimeWhenItBeatsTheStoredBest()
        {
            PlayFirstLevel();
            // Won when the time in seconds and in whole milliseconds show different tenths (e.g. 11.8496 s and 11850 ms).
            var time = SingletonSO<GlobalRef>.I.timeElapsedNormal;
            // Frames run until the two formattings disagree, so the NOW and BEST checks can tell
            // which one the screens use.
            Until(() => $"{time.Value:F1}" != $"{Mathf.RoundToInt(time.Value * 1000) / 1000f:F1}");
            DebugConsoleCommands.win();
            Until(() => Shows("skip"));
            Type("skip");
            // Both lines must show the same tenth: the stored best must be this shift's time.
            Until(() => Shows($"NOW {time.Value:F1}"));
            Assert.True(Shows($"BEST {time.Value:F1}"));
        }

        static int Playing(string path)
        {
            // getInstanceCount gives the live instances of the event; the count is returned and
            // the FMOD result code is ignored.
            RuntimeManager.GetEventDescription(RuntimeManager.PathToEventReference(path)).getInstanceCount(out var n);
            return n;
        }

        [Fact]
        public void MenuMusicPlaysTheMusicRowTurnsItDownAndCommandsPlaySounds()
        {
            // Main menu music starts on boot with one instance.
            Until(() => Playing("event:/BGM/UI/MainMenu") == 1);
            RuntimeManager.GetBus("bus:/BGM").getVolume(out var before);
            Menu("start", "settings", "music");
            // One left arrow lowers the music row by 0.1, taking the bus from v to v − 0.1, and
            // bgmVolume in PlayerPrefs must match it to 3 decimals.
            Type("<leftArrow>");
            RuntimeManager.GetBus("bus:/BGM").getVolume(out var after);
            Assert.Equal(before - 0.1f, after, 3);
            Assert.Equal(after, PlayerPrefs.GetFloat("bgmVolume"), 3);
            // Music takes a name found under BGM/Narrative, while ambience and SFX take paths
            // under their own folders, as the event paths checked below show.
            Command.AudioCommand.PlayBGM("Dramatic");
            Command.AudioCommand.PlayAmbience("/Gameplay/Crowd");
            Command.AudioCommand.PlaySFX("/UI/Success");
            Step();
            // The new music replaces the menu's, so the menu event has 0 instances and the other
            // three have one each.
            Assert.Equal(new[] { 0, 1, 1, 1 }, new[] { "BGM/UI/MainMenu", "BGM/Narrative/Dramatic", "Ambience/Gameplay/Crowd", "SFX/UI/Success" }.Select(e => Playing("event:/" + e)));
        }

        [Fact]
        public void AmbienceStopsAfterItsLastStopAndMusicResumesWhereItWasLeft()
        {
            var audio = SingletonSO<AudioManager2>.I;
            // Two plays and then two stops: the first stop leaves the ambience running and the
            // second ends it.
            foreach (var (play, playing) in new[] { (true, 1), (true, 1), (false, 1), (false, 0) })
            {
                if (play) audio.PlayAmbience("Gameplay/Crowd");
                else audio.StopAmbience("Gameplay/Crowd");
                Step(2);
                Assert.Equal(playing, Playing("event:/Ambience/Gameplay/Crowd"));
            }
            Wait(2);
            // The menu music's timeline position is read before switching to Noir and back, and
            // must be the same after returning.
            audio.bgmInstance.getTimelinePosition(out var left);
            audio.PlayBGM("Narrative/Noir");
            audio.PlayBGM(SoundEvent.BGM.UI.MainMenu);
            audio.bgmInstance.getTimelinePosition(out var resumed);
            Assert.Equal(left, resumed);
            // Asked for again while it fades out, the stopped music plays again.
            audio.StopBGM();
            audio.PlayBGM(SoundEvent.BGM.UI.MainMenu);
            // After two frames exactly one main menu instance exists.
            Step(2);
            Assert.Equal(1, Playing("event:/BGM/UI/MainMenu"));
        }
    }

    /// The developers' test behaviours, each added to an object (its fields set first, as in a scene).
    public class DeveloperBehaviourTests : GameTest
    {
        /// <summary>
        /// Each case names a type in the game assembly and the expected text: the stderr lines,
        /// then the case's result, joined by "|" with timestamps replaced by "now".
        /// </summary>
        [Theory]
        [InlineData("UnidecodeTest", "Ri |Yue |906 lines, 2130 syllables")]
        [InlineData("LifeCycleDebug", "dev: AwakeMainMenu|dev: OnEnableMainMenu|dev: StartMainMenu|dev: OnDisableMainMenu|dev: OnDestroyMainMenu")]
        [InlineData("TestAwaiter", "")]
        [InlineData("TestReflection", "Sync Value|test.SyncValue returned True|True True")]
        [InlineData("DebugLog", "hello")]
        [InlineData("DebugMB", "hello")]
        [InlineData("ImplementTestMB", "True")]
        [InlineData("TestKeystroke", "ㅎㅏㄴ")]
        [InlineData("TestChinese", "True")]
        [InlineData("TestLatin", "STRAẞE True")]
        [InlineData("TestJapanese", "日本/に,ほん\n日本な/に,ほん,な\n日本する/に,ほん,す,る\nかな")]
        [InlineData("AnalyticsManager", "[Analytics] {\"eventName\":\"levelCompleted\",\"eventParams\":{\"levelName\":\"FoodCourt-1\",\"levelScore\":0,\"levelStar\":0,\"difficulty\":3,\"userTag\":\"user\"},\"userID\":\"user\",\"eventTimestamp\":\"now\"}")]
        public void EachDeveloperBehaviourDoesItsWorkOnceAdded(string behaviour, string expected)
        {
            // The whole stderr is read, so a warning, error or exception logged on the way fails too.
            var (stderr, output) = (Console.Error, new StringWriter());
            // Console.Error is swapped for a StringWriter so all stderr is captured; it is
            // restored in finally.
            Console.SetError(output);
            try
            {
                // The object is built inactive so Unity runs no Awake or OnEnable until its fields
                // are set; the inactive child "hidden" is what TestReflection looks up.
                var (go, hidden) = (new GameObject("dev"), new GameObject("hidden"));
                hidden.transform.SetParent(go.transform);
                go.SetActive(false);
                hidden.SetActive(false);
                // The type is found by short name, and Single fails if two types share that name.
                var c = go.AddComponent(GameHost.GameAssembly.GetTypes().Single(t => t.Name == behaviour));
                if (c is TestKeystroke k) (k.inputField, k.output) = (new GameObject("input").AddComponent<TMP_InputField>(), hidden.AddComponent<TextMeshProUGUI>());
                if (c is Testing.TestReflection r) (r.find, r.relativeObject) = ("dev/hidden", go.transform);
                if (c is AnalyticsManager)
                {
                    // enableAnalytics is private, so it is set by reflection for the event to be
                    // written.
                    typeof(AnalyticsManager).GetField("enableAnalytics", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, true);
                    SingletonSO<SavingManager>.I.UserName = "user";
                }
                // Activation runs Awake, OnEnable and then Start over the next frames.
                go.SetActive(true);
                Step(2);
                // Each arm returns the text appended after the stderr lines; arms built on Run
                // return "" and rely on what was logged.
                string result = c switch
                {
                    TestKeystroke key => Run(() => key.inputField.text = "한") + key.output.text,
                    Testing.TestReflection => $"{IngameDebugConsole.DebugLogConsole.ExecuteCommand("test.SyncValue")} {hidden.activeSelf}",
                    DebugLog d => Run(() => d.Log("hello")),
                    DebugMB d => Run(() => d.Log("hello")),
                    ITest t => t.TestBool().ToString(),
                    TestChinese ch => Run(() => { ch.chineseText = "你好"; ch.ConvertChineseToWordMatch(); }) + ch.wordMatch.isMatch("ni hao"),
                    TestLatin l => Run(() => { l.inputText = "straße"; l.ToUpperCase(); l.latinText = "café"; l.ConvertLatinToWordMatch(); }) + $"{l.upperCaseText} {l.wordMatch.isMatch("cafe")}",
                    TestJapanese j => Run(() =>
                    {
                        j.JmDictFurigana = new TextAsset("[{'text':'日本','furigana':[{'ruby':'日','rt':'に'},{'ruby':'本','rt':'ほん'}]}]");
                        j.ParseKanjiReadings();
                        j.inputs = "日本\n日本な\n日本する\nかな";
                        j.Process();
                    }) + j.outputs,
                    AnalyticsManager a => Run(() =>
                    {
                        var global = SingletonSO<GlobalRef>.I;
                        global.CurrentLevel = (global.CurrentProgression = global.levelProgressions.levelProgressions[0]).GetLevel(0);
                        a.LevelCompletedCustomEvent();
                    }),
                    LifeCycleDebug => Run(() => { O.Destroy(go); Step(); }),
                    UnidecodeTest => Run(() =>
                    {
                        var text = output.ToString();
                        // The captured output is replaced by its first 8 characters, a count of
                        // lines made only of capitalised words each followed by a space, and the
                        // total count of spaces.
                        output.GetStringBuilder().Clear().Append($"{text[..8]}\n{Regex.Matches(text, "^([A-Z][a-z]* )+$", RegexOptions.Multiline).Count} lines, {text.Count(x => x == ' ')} syllables");
                    }),
                    _ => "",
                };
                // Empty lines and an empty result are dropped, so a case that logs nothing expects
                // "".
                var lines = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Append(result).Where(x => x != "");
                // Timestamps of the form yyyy-MM-dd followed by a time become "now" so the
                // analytics line can be compared.
                Assert.Equal(expected, Regex.Replace(string.Join("|", lines), @"\d{4}-\d\d-\d\d [\d:.]+", "now"));
            }
            finally
            {
                Console.SetError(stderr);
            }
        }

        /// <summary>
        /// Lets a void action sit in the switch expression's string arms.
        /// </summary>
        static string Run(Action action)
        {
            action();
            return "";
        }
    }
}
