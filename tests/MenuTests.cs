/*
 * Drives the menus by typing their words and keys as a player would, waiting after each input for
 * the shown view to change. ActiveView reports the single active child of the Menu object named
 * after a UIMenuState value, Open types one input and waits for a given view, and FromStart passes
 * through the start screen first. Between them the tests cover switching screens, the level books,
 * difficulty and unlocking, settings kept over a new boot of the host, the reset words, French,
 * and what follows the last level. Dispose sets the static language back to English before the
 * base cleanup.
 */
using System;
using System.IO;
using System.Linq;
using Core.LevelManagement;
using Core.Words.Generator;
using Host;
using I2.Loc;
using MB_Scripts.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests : GameTest
    {
        [Fact]
        public void TypingTheMenuWordsAndEscapeSwitchTheMenuScreens()
        {
            // Nothing is typed until the Start view is alone and its word is shown.
            Assert.True(WaitUntil(() => ActiveView() == "Start" && Shows("start")));
            Open("start", "MainMenu");
            // Each screen is opened from the main menu and escaped back out of, so escape must
            // return to MainMenu from every one.
            foreach (var (word, view) in new[] { ("play", "LevelSelect"), ("endless", "Endless"), ("settings", "Settings"),
                         ("language", "Language"), ("help", "Help"), ("about", "About") })
            {
                Open(word, view);
                Open("<escape>", "MainMenu");
            }
            Open("<escape>", "Start");
        }

        [Fact]
        public void AnOpenBooksOpenLevelShowsItsDetailAndTheArrowsSetTheDifficulty()
        {
            FromStart("play", "LevelSelect");
            // A book hidden and shown again before its hide has ended stays shown.
            var book = UnityEngine.Object.FindObjectsOfType<ProgressionBookUI>().Single(b => b.transform.localPosition.x > 0);
            book.Highlight(false, false, 630f);
            Step(5);
            // Only five frames pass between the hide and the show, so the hide is still running
            // when the book is shown again.
            book.Highlight(true, false, 420f);
            Wait(0.5f);
            Assert.True(book.gameObject.activeSelf);
            Type("<rightArrow>");
            Wait(0.5f);
            // Enter on the book reached with the right arrow leaves the view on LevelSelect.
            Type("<enter>");
            Wait(1);
            Assert.Equal("LevelSelect", ActiveView());
            Type("<leftArrow>");
            Wait(0.5f);
            Open("<enter>", "LevelSelectDetail");
            LevelUI2[] Shown() => UnityEngine.Object.FindObjectsOfType<LevelUI2>().OrderBy(l => l.number).ToArray();
            // The levels are ordered by number: the first is unlocked and the second locked.
            Assert.Equal(new[] { true, false }, Shown().Select(l => l.isUnlocked));
            Type("<rightArrow>");
            // The right arrow pages to a list holding only level 3, which is locked.
            Assert.True(WaitUntil(() => Shown().Select(l => l.number).SequenceEqual(new[] { 3 })));
            Assert.False(Shown()[0].isUnlocked);
            Type("<leftArrow>");
            Assert.True(WaitUntil(() => Shown().Length == 2));
            var levels = Shown();
            // levels[1] is the locked level checked above, so typing its title leaves the view
            // where it is.
            Type(levels[1].level.title.ToString().ToLower());
            Wait(1);
            Assert.Equal("LevelSelectDetail", ActiveView());
            // The difficulty is picked on the level list, so the level detail opens showing that difficulty's best.
            Type("<upArrow>");
            Assert.True(WaitUntil(() => Shows("Hard")));
            Assert.Equal(LevelDifficulty.Hard, SingletonSO<GameBalance>.I.difficulty.Value);
            // The unlocked first level opens its detail and becomes GlobalRef's CurrentLevel.
            Open(levels[0].level.title.ToString().ToLower(), "LevelDetail");
            Assert.Same(levels[0].level, SingletonSO<GlobalRef>.I.CurrentLevel);
        }

        [Theory]
        [InlineData(LevelDifficulty.Normal, true)]
        [InlineData(LevelDifficulty.VeryHard, false)]
        public void ALevelWonOnHardOpensTheNextOnThatAndEasierDifficultiesOnly(LevelDifficulty shown, bool open)
        {
            var balance = SingletonSO<GameBalance>.I;
            var first = SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions[0].progressions[0];
            balance.SetDifficulty((int)LevelDifficulty.Hard);
            // The first level of the first progression is given a result at its goal while the
            // difficulty is Hard, and the difficulty is then switched to the one under test.
            first.SetTempResult(first.MaxGoal, false, 1);
            balance.SetDifficulty((int)shown);
            FromStart("play", "LevelSelect");
            Open("<enter>", "LevelSelectDetail");
            // Level 2 is unlocked for Normal (open true) but not for VeryHard (open false).
            Assert.Equal(open, UnityEngine.Object.FindObjectsOfType<LevelUI2>().Single(l => l.number == 2).isUnlocked);
        }

        [Fact]
        public void SettingsChangedByTypingAreBackAfterARestart()
        {
            // The starting values are kept so that each check below is relative to them.
            var tutorial = SingletonSO<SettingManager>.I.enableTutorial.Value;
            var music = SingletonSO<AudioManager2>.I.bgmVolume.Value;
            FromStart("settings", "Settings");
            Type("tutorial");
            Type("music");
            Wait(0.2f);
            // The left arrow lowers the music volume by 0.1, which is compared to three decimal
            // places.
            Type("<leftArrow>");
            Assert.Equal(!tutorial, SingletonSO<SettingManager>.I.enableTutorial.Value);
            Assert.Equal(music - 0.1f, SingletonSO<AudioManager2>.I.bgmVolume.Value, 3);
            // A switch gone with its scene no longer follows its setting.
            var icon = UnityEngine.Object.FindObjectsOfType<ToggleOptionUI>().First(t => t.variable == SingletonSO<SettingManager>.I.enableTutorial).spriteIcon;
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
            Step();
            SingletonSO<SettingManager>.I.enableTutorial.Value = tutorial;
            // The icon keeps the state of the earlier toggle even though the setting is changed
            // after the reload.
            Assert.Equal(tutorial ? 0 : 1, icon.State);
            // The toggled value is set again, so the check after the new boot expects !tutorial.
            SingletonSO<SettingManager>.I.enableTutorial.Value = !tutorial;

            // A second boot on the same data directory stands for a restart, so the values must
            // come back from saved data.
            GameHost.Boot(DataDir);
            Step(2);
            Assert.Equal(!tutorial, SingletonSO<SettingManager>.I.enableTutorial.Value);
            Assert.Equal(music - 0.1f, SingletonSO<AudioManager2>.I.bgmVolume.Value, 3);
            FromStart("settings", "Settings");
            // The volume is shown as a percentage with two decimals: a starting music volume of
            // 0.8 gives (0.8 - 0.1) * 100 = 70, shown as "70.00 %".
            Assert.True(Shows($"{(music - 0.1f) * 100:0.00} %"));
        }

        [Fact]
        public void TheResetWordsWipeTheTutorialsDoneAndTheProgress()
        {
            var saving = SingletonSO<SavingManager>.I;
            var first = SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions[0].progressions[0];
            // A winning result and a finished tutorial are saved first, so that the reset words
            // act on saved state.
            first.SetTempResult(first.MaxGoal, true, 1);
            saving.saveData.TutorialIsDones["FirstShift"] = true;
            saving.Save();
            FromStart("settings", "Settings");
            Type("replay tutorials");
            // "replay tutorials" clears only the tutorial flags, so the level still counts as won.
            Assert.Empty(saving.saveData.TutorialIsDones);
            Assert.True(first.IsCurrentBestWinning());
            Type("reset");
            Assert.False(first.IsCurrentBestWinning());
            // "reset" also deletes the save file in the data directory.
            Assert.False(File.Exists(Path.Combine(DataDir, "tcsSave.sav")));
        }

        [Fact]
        public void ChoosingFrenchMakesTheNextScreensAndTheFoodWordsFrench()
        {
            FromStart("language", "Language");
            // On the Language screen the right arrow moves to Français.
            Type("<rightArrow>");
            Assert.True(WaitUntil(() => Shows("Français")));
            Open("<escape>", "MainMenu");
            Assert.True(Shows("Jouer"));
            Open("jouer", "LevelSelect");
            Open("<enter>", "LevelSelectDetail");
            Assert.True(Shows("1. Jour d'ouverture"));
            // The food word bank's cached words switch language as well: a French word is present
            // and its English one is gone.
            var food = Resources.Load<WordBankLocSO>("Words/FoodWords").cachedWords.Select(w => w.primaryText).ToList();
            Assert.Contains("poivre", food);
            Assert.DoesNotContain("pepper", food);
        }

        [Fact]
        public void WinningTheLastLevelRollsTheCreditsThenReturnsToTheBooks()
        {
            FinishTheLastLevel();
            Assert.True(WaitUntil(() => VisibleTexts().Any(t => t.StartsWith("Thanks for playing"))));
            // A held key scrolls them faster (back after 20 s otherwise).
            Type("<space down>");
            // The 12 s limit is under the 20 s automatic return, so only the faster scroll can
            // pass.
            Assert.True(WaitUntil(() => ActiveView() == "LevelSelect", 12));
        }

        [Fact]
        public void OutsideProductionTheLastLevelEndsOnTheWishlistWithTheBestSales()
        {
            SingletonSO<GlobalRef>.I.IsProduction.Value = false;
            // The expected total is the sum of the best sales over the last progression's levels,
            // and it must be shown beside the wishlist word.
            var total = FinishTheLastLevel().progressions.Sum(l => l.CurrentBestSaleReached);
            Assert.True(WaitUntil(() => Shows("wishlist") && Shows(total.ToString())));
            Type("wishlist");
            // Typing "wishlist" must open the Steam store address.
            Assert.Equal("https://store.steampowered.com/", Application.OpenedUrls.LastOrDefault());
            Type("menu");
            Assert.True(WaitUntil(() => ActiveView() == "LevelSelect"));
        }

        public override void Dispose()
        {
            // The language is static, so without this the French test would carry over into the
            // tests after it.
            LocalizationManager.CurrentLanguage = "English";
            base.Dispose();
        }

        /// Wins every level and asks the game what follows the last one.
        static LevelProgression FinishTheLastLevel()
        {
            // Every level of every progression gets a winning result at its goal, so the game
            // treats the last one as beaten.
            var global = SingletonSO<GlobalRef>.I;
            foreach (var level in global.levelProgressions.levelProgressions.SelectMany(p => p.progressions)) level.SetTempResult(level.MaxGoal, true, 1);
            global.CurrentProgression = global.levelProgressions.levelProgressions[^1];
            global.CurrentLevel = global.CurrentProgression.progressions[^1];
            // With CurrentLevel set to the last level of the last progression, this call asks the
            // game what follows it; the method returns that last progression.
            global.GoToScene_Gameplay_Next();
            return global.CurrentProgression;
        }

        /// The menu screen shown alone (a closing one stays until its tween ends).
        static string ActiveView()
        {
            var menu = GameObject.Find("Menu");
            // While one screen closes and another opens, both are active, so the result is null
            // until the closing one is hidden; it is also null when there is no Menu object.
            var views = menu == null ? Array.Empty<string>() : menu.transform.Cast<Transform>()
                .Where(t => t.gameObject.activeSelf && Enum.IsDefined(typeof(UIMenuState), t.name)).Select(t => t.name).ToArray();
            return views.Length == 1 ? views[0] : null;
        }

        static void Open(string input, string view)
        {
            Type(input);
            // On failure the message gives the input, the expected view and the one shown.
            Assert.True(WaitUntil(() => ActiveView() == view), $"{input} -> {view}, shown: {ActiveView()}");
        }

        /// Opens a screen of the main menu from the start screen.
        static void FromStart(string word, string view)
        {
            Open("start", "MainMenu");
            Open(word, view);
        }
    }
}
