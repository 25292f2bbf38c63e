using System;
using System.Linq;
using Core.Dish;
using Core.LevelManagement;
using Core.Words;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ShiftTests : GameTest
    {
        static GlobalRef G => SingletonSO<GlobalRef>.I;

        static bool Takes(WordObject w) => w && w.gameObject.activeInHierarchy && w.ReceiveInput && w.receiveInputController.value;

        static bool InMenu() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu" && Shows("enter");

        /// Types each menu word, a second apart.
        static void TypeEach(params string[] inputs)
        {
            foreach (var input in inputs) { Type(input); Wait(1); }
        }

        /// Quits the shift through the pause menu.
        static void QuitToMenu()
        {
            Type("<escape>");
            Wait(1);
            Type("main menu");
            Assert.True(WaitUntil(InMenu, 5));
        }

        /// Opens the first book from the main menu and starts the level with that title (tutorials switched off).
        static void StartLevel(string title)
        {
            SingletonSO<SettingManager>.I.enableTutorial.Value = false;
            TypeEach("start", "play", "<enter>", title, "<enter>");
            Assert.True(WaitUntil(() => Shows("skip") || SingletonMB<UpgradeUI>.EI?.gameObject.activeInHierarchy == true, 10), string.Join(" | ", VisibleTexts()));
        }

        /// Plays the shift by typing: serves what the tray holds, takes the money, cooks what a waiting customer lacks.
        static void PlayShift()
        {
            // Level 1-1's recipes: the freezer refills the meat, the bun and the grilled meat make a burger, the fryer fries.
            var steps = new System.Collections.Generic.Dictionary<string, string[]> { ["Burger"] = new[] { "Freezer", "Meat", "Bun", "Grill" }, ["Fries"] = new[] { "Potato", "Fryer" } };
            ItemPicker Station(string n) => UnityEngine.Object.FindObjectsOfType<ItemPicker>().First(p => p.name == n);
            while (!Shows("retry") && !Shows("skip") && Time.unscaledTime < 600)
            {
                var groups = UnityEngine.Object.FindObjectsOfType<CustomerGroup>().Where(c => c.wordObject.gameObject.activeInHierarchy)
                    .Select(c => (word: c.wordObject, order: c.wordObject.GetComponentInParent<CustomerUI>().dishRequester)).ToList();
                var serve = groups.FirstOrDefault(g => Takes(g.word) && g.order.canCompletes.Any(b => b)).word;
                var cash = UnityEngine.Object.FindObjectOfType<CashRegister>().wordStack.wordObject;
                if (serve || Takes(cash)) { TypeWord(serve ?? cash); Step(30); continue; }
                var tray = SingletonMB<Tray>.I.slots.Select(s => s.item).ToList();
                var need = groups.SelectMany(g => g.order.requestedDishes.Where((d, i) => !g.order.completes[i])).FirstOrDefault(d => !tray.Remove(d));
                if (need == null || SingletonMB<Tray>.I.IsFull) { Step(10); continue; }
                foreach (var step in steps[need.name].Where(n => n != "Freezer" || Station("Meat").currentStack == 0))
                {
                    if (!WaitUntil(() => Takes(Station(step).wordObject), 10)) break;
                    TypeWord(Station(step).wordObject);
                    WaitUntil(() => !SingletonMB<Chef>.I.HasNextAction(), 10);
                }
            }
        }

        [Fact]
        public void AStoryLevelPlaysFromIntroThroughShiftAndResultToTheNextLevel()
        {
            StartLevel("opening day");
            Assert.Equal("Level1_1", G.CurrentLevel.name);
            Type("skip");
            Assert.True(WaitUntil(() => G.timeElapsed.Value > 0, 10));
            PlayShift();
            // A won shift plays the outro, then shows the result with its stars, sales, WPM and accuracy.
            Assert.True(Shows("skip") && G.totalSales.Value >= G.CurrentLevel.GetMinGoal());
            Type("skip");
            Assert.True(WaitUntil(() => Shows("continue"), 20));
            Assert.True(G.CurrentLevel.TempStarObtained > 0);
            // The score bar's goal markers show the stars won.
            Assert.Equal(G.CurrentLevel.TempStarObtained, UnityEngine.Object.FindObjectOfType<ResultUI>().GetComponentsInChildren<UnityEngine.UI.Image>().Count(i => i.sprite?.name == "Star"));
            var stats = VisibleTexts().First(t => t.StartsWith("Sales"));
            Assert.Contains($"Sales {G.totalSales.Value}", stats);
            Assert.Contains("WPM", stats);
            Assert.Contains("Accuracy", stats);
            // The result is saved: reading the save back gives the level's stars.
            SingletonSO<SavingManager>.I.Load();
            Assert.True(Resources.Load<Level>("Levels/Level1_1").BestStarObtained > 0);
            // Continue goes to the next level, which opens with the upgrade shop, then its intro.
            Type("continue");
            Assert.True(WaitUntil(() => SingletonMB<UpgradeUI>.EI?.gameObject.activeInHierarchy == true, 10));
            Assert.Equal("Level1_2", G.CurrentLevel.name);
            Wait(1);
            Type("continue");
            Assert.True(WaitUntil(() => Shows("skip"), 10));
        }

        [Fact]
        public void ThePauseMenuStopsTheShiftClockOpensSettingsAndWikiAndQuitsToTheMenu()
        {
            StartLevel("opening day");
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ItemPicker>(), p => Takes(p.wordObject));
            // A pause in the intro ends when the shift starts: menu and clock agree.
            Type("<escape>");
            Assert.True(WaitUntil(() => Shows("paused"), 2));
            Type("skip");
            Assert.True(WaitUntil(() => G.timeElapsed.Value > 1, 10));
            Assert.False(Shows("paused"));
            Type("<escape>");
            Assert.True(WaitUntil(() => Shows("paused"), 2));
            float clock = G.timeElapsed.Value;
            // A station's word typed under the menu picks nothing (a word whose letters start no menu word, which they would hold).
            var meat = UnityEngine.Object.FindObjectsOfType<ItemPicker>().First(p => p.name == "Meat");
            int stack = meat.currentStack;
            DebugConsoleCommands.ChangeItemWord("meat", "beef");
            Type("beef");
            Wait(3);
            Assert.Equal(clock, G.timeElapsed.Value);
            Type("settings");
            Assert.True(WaitUntil(() => Shows("tutorial") && Shows("fullscreen"), 2));
            int closed = 0;
            ((UnityEngine.Events.UnityEvent)typeof(MB_Scripts.UI.PauseMenuUI).GetField("onSettingClosed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(UnityEngine.Object.FindObjectOfType<MB_Scripts.UI.PauseMenuUI>())).AddListener(() => closed++);
            Type("<backspace>");
            Wait(1);
            Type("wiki");
            Assert.True(WaitUntil(() => Shows("Basics"), 2));
            Type("<backspace>");
            Wait(1);
            Assert.True(WaitUntil(() => !Shows("Basics") && !Shows("fullscreen"), 2));
            Assert.Equal(1, closed);
            Assert.Equal(clock, G.timeElapsed.Value);
            Type("resume");
            Assert.True(WaitUntil(() => !Shows("paused") && G.timeElapsed.Value > clock, 3));
            Wait(1);
            Assert.Equal(stack, meat.currentStack);
            QuitToMenu();
        }

        [Fact]
        public void TheWikiListsOnlyTheEntriesUnlockedInTheSave()
        {
            SingletonSO<SavingManager>.I.saveData.UnlockContent("customer.forgetful");
            StartLevel("opening day");
            Type("skip");
            Assert.True(WaitUntil(() => G.timeElapsed.Value > 0, 10));
            Type("<escape>");
            Wait(1);
            Type("wiki");
            Assert.True(WaitUntil(() => Shows("Typing"), 2));
            // The level unlocked its dishes and customers; the save had the forgetful customer already.
            Type("<f2>");
            Assert.True(WaitUntil(() => Shows("Burger") && Shows("Mains"), 2));
            Type("<downArrow>");
            Assert.True(WaitUntil(() => Shows("Hearty dishes."), 2));
            Type("<pageDown>");
            Assert.True(WaitUntil(() => Shows("They sell for the most."), 2));
            Type("<f3>");
            Assert.True(WaitUntil(() => Shows("Regular") && Shows("Forgetful"), 2));
            Assert.False(Shows("Hungry") || Shows("???"));
        }

        [Fact]
        public void EndlessModePlaysWithTheChosenOptionsAndResumesItsSavedState()
        {
            // Endless offers the dishes and customers unlocked in the save.
            foreach (var guid in new[] { "dish.burger", "dish.fries", "customer.regular" }) SingletonSO<SavingManager>.I.saveData.UnlockContent(guid);
            SingletonSO<SettingManager>.I.enableTutorial.Value = false;
            TypeEach("start", "endless", "<leftArrow>", "rats", "open");
            Assert.True(G.CurrentLevel.isEndless && G.isEndless.Value);
            // The arrow changed only the highlighted row's value: fewer tables, the same speed.
            Assert.Equal((2, 0.5f), (SingletonSO<EndlessSettings>.I.maxCustomerGroup.Value, SingletonSO<EndlessSettings>.I.globalSpeed.Value));
            // The rats switched off in the options leave the endless level without its rat wave.
            Assert.False(G.CurrentLevel.enableMouse);
            // Nobody is served: the customers run out of patience and leave angry.
            Assert.True(WaitUntil(() => G.totalCustomerAngry.Value > 0, 200));
            Assert.Contains(TimeSpan.FromSeconds((int)G.timeElapsedNormal.Value).ToString(@"mm\:ss"), VisibleTexts());
            int angry = G.totalCustomerAngry.Value;
            QuitToMenu();
            SingletonSO<SavingManager>.I.Load();
            Assert.Equal(Tuple.Create(0, 0, angry), SingletonSO<SavingManager>.I.saveData.LoadState("endlessState"));
            G.totalCustomerAngry.Value = 0;
            TypeEach("<escape>", "endless", "open");
            Assert.Equal(angry, G.totalCustomerAngry.Value);
            // The waves go on from the resumed clock: the customers due while away don't all come at once.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<CustomerGroup>());
        }

        [Fact]
        public void AShiftWithoutSalesFailsWithoutPauseOrContinueAndRetryRestartsTheLevel()
        {
            StartLevel("opening day");
            Type("skip");
            Assert.True(WaitUntil(() => Shows("retry"), 300));
            Assert.True(Shows("Closed early...") && !Shows("continue"));
            Assert.Equal(0, G.CurrentLevel.TempStarObtained);
            Type("<escape>");
            Assert.False(G.isPauseMenuActive.Value);
            // The result screen's words alone take input.
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ItemPicker>(), p => Takes(p.wordObject));
            Type("retry");
            Assert.True(WaitUntil(() => Shows("skip"), 10));
            Assert.Equal("Level1_1", G.CurrentLevel.name);
        }

        [Fact]
        public void AnEndlessStateOfTwoValuesStillResumesSalesAndServedCustomers()
        {
            foreach (var guid in new[] { "dish.burger", "customer.regular" }) SingletonSO<SavingManager>.I.saveData.UnlockContent(guid);
            SingletonSO<SavingManager>.I.saveData.SaveState("endlessState", Tuple.Create(40, 3));
            TypeEach("start", "endless", "open");
            Assert.Equal((40, 3), (G.totalSales.Value, G.totalCustomerServed.Value));
            Assert.True(Shows("40"));
        }
    }
}
