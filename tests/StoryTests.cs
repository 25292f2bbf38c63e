/*
 * Checks story playback, stage commands, the ink line parser and debug console gating, mostly by
 * typing into the running game and polling visible texts. OpenFirstLevel types the menu path to
 * level "opening day" and can skip its intro. Run passes one command line to GameplayCommand and
 * hands back its task, and Logged records every log message raised while an action runs. Tests
 * either ignore a command's task, poll its Status, or block on its result.
 */
using System;
using System.Linq;
using Command;
using Cysharp.Threading.Tasks;
using Host;
using Ink;
using Parsed = Ink.Parsed;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class StoryTests : GameTest
    {
        /// Opens the first level from the menus as a player types it; its intro cutscene starts.
        static void OpenFirstLevel(bool skip = false)
        {
            SingletonSO<SettingManager>.I.enableTutorial.Value = false;
            Assert.True(WaitUntil(() => Shows("start")));
            Type("start"); Wait(1); Type("play"); Wait(1); Type("<enter>"); Wait(1); Type("opening day"); Wait(1); Type("<enter>");
            Assert.True(WaitUntil(() => Shows("skip")));
            // With skip, it waits until the story stops and the shift clock reads 00:00.
            if (skip) { Type("skip"); Assert.True(WaitUntil(() => !StoryManager.I.isPlayingStory && Shows("00:00"))); }
        }

        /// The continue key, once the line is shown and waits for it.
        static void Continue() { Wait(1); Type("<enter>"); }

        static UniTask<object> Run(string command) => GameplayCommand.ExecuteCommand(command);

        static string Logged(Action act)
        {
            string logged = "";
            // Only the message text is kept, one per line; the stack trace and log type are
            // dropped.
            Application.LogCallback log = (c, s, t) => logged += c + "\n";
            Application.logMessageReceived += log;
            // Unsubscribing in finally keeps the handler from collecting later logs when the
            // action throws.
            try { act(); } finally { Application.logMessageReceived -= log; }
            return logged;
        }

        [Fact]
        public void TheIntroAndOutroShowTheirLinesRunTheirCommandsAndTheIntroTakesTheTypedChoice()
        {
            OpenFirstLevel();
            Assert.True(WaitUntil(() => Shows("The sun rises over a small restaurant.")));
            Assert.Contains(Object.FindObjectsOfType<Actor>(), a => a.name == "Chef");
            Wait(2);
            Assert.False(Shows("Another day, another shift!"));
            Continue();
            Assert.True(WaitUntil(() => Shows("Another day, another shift!")));
            Continue();
            Assert.True(WaitUntil(() => Shows("Ready to cook?") && Object.FindObjectOfType<Emoticon>() != null));
            Continue();
            DialogueBox choices = null;
            // The choice prompt is recognised as a dialogue box holding exactly two actionable
            // words; typing the second one's secondary text takes the second branch, whose line
            // must show while the first branch's line does not.
            Assert.True(WaitUntil(() => (choices = Object.FindObjectsOfType<DialogueBox>().FirstOrDefault(b => b.actionableWords.Count == 2)) != null));
            Type(choices.actionableWords[1].secondaryText);
            Assert.True(WaitUntil(() => Shows("No time to wait, here come the customers!")));
            Assert.False(Shows("Then let's open the doors!"));
            Continue();
            Assert.True(WaitUntil(() => !StoryManager.I.isPlayingStory && Shows("00:00")));
            // After the shift the outro's speakers are back on stage and say each line.
            DebugConsoleCommands.win();
            Assert.True(WaitUntil(() => Shows("Phew, what a shift!")));
            Continue();
            Assert.True(WaitUntil(() => Shows("That was delicious. See you tomorrow!")));
            Continue();
            Assert.True(WaitUntil(() => Shows("retry")));
        }

        [Fact]
        public void ActorStageAudioAndGameplayCommandsRunWithTheirArguments()
        {
            OpenFirstLevel(skip: true);
            Run("Init NPC_Guest Door Left");
            var guest = Object.FindObjectsOfType<Actor>().Single(a => a.name == "NPC_Guest");
            // Move resolves only when the walk ends, so the task is polled until Succeeded before
            // the position is compared within half a unit.
            var move = Run("Move NPC_Guest ChefLocation");
            Assert.True(WaitUntil(() => move.Status == UniTaskStatus.Succeeded));
            Assert.True(Vector2.Distance(guest.transform.position, GameObject.Find("ChefLocation").transform.position) < 0.5f);
            var fade = Run("FadeOut 0.5");
            Assert.True(WaitUntil(() => fade.Status == UniTaskStatus.Succeeded && ScreenFXManager.I.fadeGroup.alpha == 1));
            // An image shown again while it fades out stays shown.
            Run("ShowImage Happy");
            Wait(1);
            Run("HideImage");
            // Only three frames pass after HideImage, so the image is still fading out when it is
            // shown again.
            Step(3);
            Run("ShowImage Happy");
            Wait(1);
            Assert.True(ScreenFXManager.I.showImageGroup.gameObject.activeSelf && ScreenFXManager.I.showImageGroup.alpha == 1);
            Run("PlayBGM Playful");
            // The FMOD event description's path names the BGM event that PlayBGM started.
            SingletonSO<AudioManager2>.I.bgmInstance.getDescription(out var bgm);
            bgm.getPath(out var path);
            Assert.Equal("event:/BGM/Narrative/Playful", path);
            Run("Disable Door");
            // GameObject.Find returns null for inactive objects, so a disabled Door is no longer
            // found.
            Assert.False(GameObject.Find("Door"));
            Assert.Null(StoryManager.I.GetLocation("Nowhere"));
        }

        [Theory]
        [InlineData("Nonsense 1", "Can't find command")]
        [InlineData("Init Chef", "no overload")]
        public void ALineWithoutAFittingCommandIsRefusedWithAWarning(string line, string warning)
        {
            // Both an unknown command name and an argument count matching no overload yield a null
            // result, each with its own warning in the log.
            Assert.Contains(warning, Logged(() => Assert.Null(Run(line).GetAwaiter().GetResult())));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DebugCommandsAndShortcutsWorkOnlyWithTheConsoleOn(bool on)
        {
            if (on)
            {
                // Boots again as `GAME_DEBUG_CONSOLE=1 dotnet run --project host` does.
                Environment.SetEnvironmentVariable("GAME_DEBUG_CONSOLE", "1");
                // The variable is cleared in finally, so only this boot sees the console switched
                // on.
                try { GameHost.Boot(DataDir); } finally { Environment.SetEnvironmentVariable("GAME_DEBUG_CONSOLE", null); }
                // From the main menu, level 2-1 plays in its own chapter, so it is recorded as 2-1.
                Assert.True(WaitUntil(() => Shows("start")));
                GameHost.RunConsoleCommand("startLevel 2 1");
                Assert.True(WaitUntil(() => Shows("skip")));
                Assert.Equal(("Level2_1", 1), (SingletonSO<GlobalRef>.I.CurrentLevel.name, SingletonSO<GlobalRef>.I.CurrentProgression.GetIndex()));
                // Going back to the main menu lets both cases share the same OpenFirstLevel path.
                SingletonSO<GlobalRef>.I.GoToScene_MainMenu();
            }
            OpenFirstLevel(skip: true);
            GameHost.RunConsoleCommand("changeItemWord bun pancake");
            GameHost.RunConsoleCommand("toggleDebugCamera true");
            Type("<f3>");
            Assert.Equal(on, Shows("pancake"));
            Assert.Equal(on, DebugCamera.I != null && DebugCamera.I.isActiveAndEnabled);
            // With the console on, the word change, the debug camera and the <f3> shortcut take
            // effect, and sales reach the level's MaxGoal; with it off, none of them do and sales
            // stay 0.
            Assert.Equal(on ? SingletonSO<GlobalRef>.I.CurrentLevel.MaxGoal : 0, SingletonSO<GlobalRef>.I.totalSales.Value);
        }

        [Fact]
        public void AStorysLinesAreExtractedAndTranslatedBack()
        {
            static string Ink(string name) => Resources.Load<TextAsset>("Stories/" + name).text;
            // The optional callback receives each parsed line and returns the line to write in its
            // place.
            static CustomInkleParser Parse(string ink, Func<CustomInkleParser.Line, CustomInkleParser.Line> translate = null) =>
                new CustomInkleParser(new InkParser(ink).Parse(), translate);
            static string[] Texts(CustomInkleParser p) => p.lines.Select(l => string.Concat(l.GetContentTexts()).Trim()).ToArray();
            var french = Parse(Ink("Story1_fr"));
            Assert.Contains("Chef: Ready to cook?", Texts(Parse(Ink("Story1_en"))));

            int i = 0;
            // The callback ignores the English line and returns the French line at the same
            // position, so the counter assumes both stories list their lines in the same order.
            var translated = Parse(Ink("Story1_en"), line => french.lines[i++]);
            // Reparsing the rebuilt text must give exactly the French lines.
            Assert.Equal(Texts(french), Texts(Parse(translated.allText)));
            Assert.Contains("Chef: Prêt à cuisiner ?", Texts(Parse(translated.allText)));
            Assert.StartsWith("[\"Story\"", InkleParsedJSON.ToJson(new InkParser(translated.allText).Parse()));
            // A weave that ends in a gather, and a function's return without a value.
            Assert.Contains("Hello", Texts(Parse("Hello\n-")));
            // A hand-built story holding one function knot, f, whose weave contains only a
            // value-less return.
            var function = new Parsed.Knot { identifier = new Parsed.Identifier { name = "f" }, isFunction = true, content = new() { new Parsed.Weave { content = new() { new Parsed.Return() } } } };
            Assert.Contains("~ return", new CustomInkleParser(new Parsed.Story { content = new() { function } }).allText);

            I2.Loc.LocalizationManager.CurrentLanguage = "French";
            // With the language set to French, GetCurrentJson selects the French story asset.
            var json = Resources.Load<InkleTranslated>("Stories/Story1").GetCurrentJson();
            Assert.Equal("Story1_fr", json.name);
            var extractor = new GameObject("ink dump").AddComponent<TestInkleExtractor>();
            extractor.jsonAsset = json;
            // One frame lets the extractor run; its log must mention the Intro knot.
            Assert.Contains("Intro", Logged(() => Step()));
        }
    }
}
