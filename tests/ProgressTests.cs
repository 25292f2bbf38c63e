/*
 * Plays through progression from the main menu: upgrades bought with stars, the Lunch Rush side
 * quest, the guided shift and upgrade tutorials, and the save file with its backup. Most tests
 * first win the first level on paper through WinFirstLevel so stars exist, then type menu words to
 * reach Lunch Rush. Later checks read what reached disk, either by reloading through
 * SavingManager.Load or by rebooting with GameHost.Boot.
 */
using System.IO;
using System.Linq;
using Core.Dish;
using Core.LevelManagement;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// Upgrades, side quests, guided tutorials and the save, played from the main menu.
    public class ProgressTests : GameTest
    {
        static GlobalRef G => SingletonSO<GlobalRef>.I;
        static SavingManager Saving => SingletonSO<SavingManager>.I;
        // The assets as the game reaches them, through GlobalRef.
        static Level Level(int index) => G.levelProgressions.levelProgressions[0].GetLevel(index);
        /// <summary>
        /// Upgrades are looked up by asset name in the first level's upgrade data; First throws if
        /// the name is absent.
        /// </summary>
        static AbstractUpgradeEffect Upgrade(string name) => Level(0).levelType.upgradeData.upgrades.First(u => u.name == name);

        /// Wins the first level on paper and saves it.
        static void WinFirstLevel()
        {
            var first = Level(0);
            // MaxGoal is recorded as the first level's result and written to disk, so a later menu
            // or boot reads its stars.
            first.SetTempResult(first.MaxGoal, true, 1);
            Saving.Save();
        }

        /// Wins the first level on paper (its stars buy upgrades), then opens "Lunch Rush" from the first book, in English.
        static void OpenLunchRush(bool tutorials)
        {
            G.currentLanguage = G.englishLanguage;
            SingletonSO<SettingManager>.I.enableTutorial.Value = tutorials;
            WinFirstLevel();
            // Types through the menus one word per frame, ending on Lunch Rush's upgrade screen.
            foreach (var input in new[] { "start", "play", "<enter>", "lunch rush", "<enter>" }) { Type(input); Wait(1); }
            // Waits up to 10 for the upgrade screen to be active.
            Assert.True(WaitUntil(() => SingletonMB<UpgradeUI>.EI?.gameObject.activeInHierarchy == true, 10));
        }

        static void StartLunchRushWithItsSideQuest()
        {
            OpenLunchRush(false);
            Type("continue");
            Assert.True(WaitUntil(() => Shows("skip"), 10));
            Type("skip");
            // The quest text together with a running clock shows that the shift has begun.
            Assert.True(WaitUntil(() => Shows("Fill the tray three times") && G.timeElapsed.Value > 0, 10));
        }

        [Fact]
        public void UpgradesBoughtWithStarsBeforeTheShiftSpeedTheGrillAddATableAndAreSaved()
        {
            // With the first level's win added in OpenLunchRush, the screen shows 8 stars.
            Level(2).SetTempResult(Level(2).MaxGoal, true, 1);
            OpenLunchRush(false);
            // No picker takes input on the upgrade screen, so typing upgrade words there picks no
            // item.
            Assert.DoesNotContain(Object.FindObjectsOfType<ItemPicker>(), p => p.wordObject.receiveInputController.value);
            var grill = ((ItemNodeModifierEffect)Upgrade("GrillUpgrade")).itemNode;
            // The base times are kept so they can be compared after buying: processing ×0.7 and
            // burning ×1.5.
            float process = grill.processTime, burn = grill.burnTime;
            var stars = SingletonMB<UpgradeUI>.I.starCountText;
            Assert.True(WaitUntil(() => Shows("grill")));
            Assert.Equal("8", stars.text);
            Type("grill");
            Assert.True(WaitUntil(() => Shows("buy")));
            // The escape that closes the popup does not pause.
            Type("<escape>");
            Wait(1);
            Assert.False(Shows("paused"));
            Type("grill");
            Assert.True(WaitUntil(() => Shows("buy")));
            Type("buy");
            // The grill costs 3 stars (8 to 5) and the seats cost 2 (5 to 3).
            Assert.True(WaitUntil(() => stars.text == "5"));
            Assert.Equal(process * 0.7f, grill.processTime, 3);
            Assert.Equal(burn * 1.5f, grill.burnTime, 3);
            // The seat upgrade's UpgradeListener switches on one more table for the customers.
            Assert.Equal(2, Object.FindObjectsOfType<Table>().Length);
            Type("seats");
            Assert.True(WaitUntil(() => Shows("buy")));
            Type("buy");
            Assert.True(WaitUntil(() => stars.text == "3"));
            Assert.Equal(3, Object.FindObjectsOfType<Table>().Length);
            // Reloading reads the file, so the stages and stars prove the purchases were saved.
            Saving.Load();
            Assert.Equal((1, 1), (Saving.saveData.UpgradeDatas["GrillUpgrade"].CurrentStage, Saving.saveData.UpgradeDatas["SeatUpgrade"].CurrentStage));
            Assert.Equal(3, Saving.saveData.AvailableStars);
        }

        [Fact]
        public void TheSideQuestRunsDuringTheShiftAndItsCompletionGivesTheQuestStar()
        {
            StartLunchRushWithItsSideQuest();
            var quest = G.CurrentLevel.sideQuest;
            var pickers = Object.FindObjectsOfType<ItemPicker>();
            void Pick(string station) => TypeWord(pickers.First(p => p.name == station).wordObject);
            // Runs up to three fills and stops early if the quest ends; each waits for the tray to
            // hold more slots than i.
            for (int i = 0; i < 3 && quest.status == SideQuest.Status.ACTIVE; i++)
            {
                Pick("Potato");
                Wait(4);
                Pick("Fryer");
                // The wait's result is ignored; the status assertion below decides the test.
                WaitUntil(() => SingletonMB<Tray>.I.slots.Count > i, 10);
            }
            Assert.Equal(SideQuest.Status.SUCCESS, quest.status);
            // Each count and the completion pay their bonus into the sales.
            Assert.Equal(quest.maxBonusScore, G.totalSales.Value);
            Assert.Equal("QuestDone", SingletonMB<SideQuestUI>.I.statusIcon.image.sprite.name);
            // An active quest given to the panel after a finished one shows its progress bar again.
            SingletonMB<SideQuestUI>.I.sideQuest = Resources.Load<SideQuest>("SideQuests/RatRush");
            Assert.True(SingletonMB<SideQuestUI>.I.progressBar.gameObject.activeSelf);
            // The quest is given back so the win below is scored with the completed one.
            SingletonMB<SideQuestUI>.I.sideQuest = quest;
            DebugConsoleCommands.win();
            Assert.True(WaitUntil(() => Shows("skip"), 20));
            Type("skip");
            Assert.True(WaitUntil(() => Shows("retry"), 20));
            // The result screen shows the quest star, and the reload then shows it saved.
            Assert.Contains(Object.FindObjectsOfType<Image>(), i => i.name == "quest star" && i.sprite?.name == "QuestStar");
            Saving.Load();
            Assert.True(Level(1).BestSideQuestCompleted);
        }

        // A shift that ends while the quest's script waits for the tray gives the trash button its own input back.
        [Fact]
        public void AShiftEndingWhileTheSideQuestWaitsForTheTrayLeavesTheTrashButtonAsItWas()
        {
            StartLunchRushWithItsSideQuest();
            // The quest's script holds the trash button on AlwaysTrue during the shift, and after
            // the win it is back to Normal.
            var trash = SingletonMB<TrayUI>.I.trashButton.receiveInputController;
            Assert.Equal(BoolController.Behaviour.AlwaysTrue, trash.enableBehaviour);
            DebugConsoleCommands.win();
            Assert.True(WaitUntil(() => Shows("skip"), 20));
            Assert.Equal(BoolController.Behaviour.Normal, trash.enableBehaviour);
        }

        [Fact]
        public void TheShiftAndUpgradeTutorialsGuideThePlayerWaitForThemAndAreRecordedAsDone()
        {
            // Level 1-1 with the tutorials on (the default): the first customer comes in through the door's trigger.
            foreach (var input in new[] { "start", "play", "<enter>", "opening day", "<enter>" }) { Type(input); Wait(1); }
            Assert.True(WaitUntil(() => Shows("skip"), 10));
            Type("skip");
            // Each guided text is awaited, then one frame passes, then enter moves on.
            foreach (var text in new[] { "A customer!", "Orders", "A burger" }) { Assert.True(WaitUntil(() => Shows(text))); Wait(1); Type("<enter>"); }
            var pickers = Object.FindObjectsOfType<ItemPicker>();
            void Pick(string station) => TypeWord(pickers.First(p => p.name == station).wordObject);
            Assert.True(WaitUntil(() => Shows("Start here")));
            Wait(1);
            // This step has no continue: enter leaves it, and only typing the bun's word ends it.
            Type("<enter>");
            Wait(1);
            Assert.True(Shows("Start here"));
            Pick("Bun");
            Assert.True(WaitUntil(() => !Shows("Start here")));
            // A rat comes in through the same trigger.
            SingletonMB<RestaurantManager>.I.SpawnRat();
            Assert.True(WaitUntil(() => Shows("A rat!")));
            Type("rat");
            // The second customer orders fries: the fryer cooks while the step waits for it.
            Assert.True(WaitUntil(() => Shows("Fries")));
            Wait(1);
            Type("<enter>");
            Pick("Potato");
            // Both the fryer's processed flag and the end of the tutorial state are awaited before
            // the fries are picked.
            Assert.True(WaitUntil(() => pickers.First(p => p.name == "Fryer").processed && !G.isTutorial.Value, 10));
            Pick("Fryer");
            Assert.True(WaitUntil(() => SingletonMB<Tray>.I.slots.Any(s => s.item.name == "Fries"), 5));
            Saving.Load();
            // Every step's key is recorded in TutorialIsDones; Subset allows further keys.
            Assert.Subset(Saving.saveData.TutorialIsDones.Keys.ToHashSet(), new[] { "CustomerSpawn", "CustomerOrder", "Dish_Burger", "RatSpawn", "Dish_Fries" }.ToHashSet());

            // A fresh boot on the same data, then the upgrade tutorial reached from Lunch Rush
            // with tutorials on.
            GameHost.Boot(DataDir);
            Step(2);
            OpenLunchRush(true);
            Assert.True(WaitUntil(() => Shows("Stars from your shifts buy upgrades.")));
            // The tutorial pauses the game, and two more frames leave its text up, showing that it
            // waits for enter.
            Assert.True(G.isTutorial.Value && G.isPaused.Value);
            Wait(2);
            Assert.True(Shows("Stars from your shifts buy upgrades."));
            Type("<enter>");
            Assert.True(WaitUntil(() => Shows("Type the word of an upgrade.")));
            Wait(1);
            // The buy hint shows only once an upgrade is chosen by its word.
            Assert.False(Shows("Type the word to buy it."));
            Type("tray");
            Assert.True(WaitUntil(() => Shows("Type the word to buy it.")));
            Wait(1);
            Type("buy");
            Assert.True(WaitUntil(() => Shows("Type continue to start the shift.")));
            // Buying the tray upgrade widens the tray to 5.
            Assert.Equal(5, SingletonMB<Tray>.I.traySize);
            Type("<enter>");
            Assert.True(WaitUntil(() => !G.isTutorial.Value, 5));
            Saving.Load();
            Assert.True(Saving.saveData.TutorialIsDones.ContainsKey("UpgradeScene"));
        }

        [Fact]
        public void ProgressIsReadBackOnTheNextStartAndTheBackupStandsInForADamagedSave()
        {
            WinFirstLevel();
            Saving.saveData.TutorialIsDones["Basics"] = true;
            Saving.Save();
            GameHost.Boot(DataDir);
            Step(2);
            // One won level gives 4 stars, read back from disk after the reboot.
            Assert.Equal(4, Saving.saveData.TotalStars);
            Assert.True(Saving.saveData.TutorialIsDones.ContainsKey("Basics"));

            var main = Path.Combine(DataDir, "tcsSave.sav");
            // With the main save damaged, the backup loads with the earlier save's state: its
            // stars but not the Basics flag.
            File.WriteAllText(main, "damaged");
            GameHost.Boot(DataDir);
            Step(2);
            Assert.Equal(4, Saving.saveData.TotalStars);
            Assert.False(Saving.saveData.TutorialIsDones.ContainsKey("Basics"));

            File.WriteAllText(Path.Combine(DataDir, "tcsSaveBackup.sav"), "damaged");
            GameHost.Boot(DataDir);
            Step(2);
            // With both files damaged, the boot starts from an empty save with 0 stars.
            Assert.Equal(0, Saving.saveData.TotalStars);
        }

        [Fact]
        public void ASaveHoldingATypeThatNoSaveKeepsIsRefusedAndTheBackupStandsIn()
        {
            WinFirstLevel();
            // A System.Version value in the state gets this save refused at load, so the backup
            // from WinFirstLevel's save loads: 4 stars and no shared key.
            Saving.saveData.SaveState("shared", new System.Version(1, 0));
            Saving.Save();
            GameHost.Boot(DataDir);
            Step(2);
            Assert.Equal(4, Saving.saveData.TotalStars);
            Assert.Null(Saving.saveData.LoadState("shared"));
        }

        [Fact]
        public void AnExpoBuildWipesTheSaveWhenTheMainMenuStarts()
        {
            WinFirstLevel();
            var name = Saving.UserName;
            // IsExpo is reset in finally so the flag does not reach later tests.
            G.IsExpo.Value = true;
            try
            {
                G.GoToScene_MainMenu();
                Step(2);
            }
            finally { G.IsExpo.Value = false; }
            Assert.False(Saving.SaveProfileExists());
            Assert.Equal(0, Saving.saveData.TotalStars);
            // The wipe also gives a new user name.
            Assert.NotEqual(name, Saving.UserName);
        }

        [Fact]
        public void TrayUpgradeStagesWidenTheTrayOnceHoweverOftenTheyAreApplied()
        {
            var tray = Upgrade("TrayUpgrade");
            tray.UpgradeEffect();
            tray.UpgradeEffect();
            // Two stages cost 6 stars, and repeating reset and apply twice still leaves the tray
            // at 6.
            for (int i = 0; i < 2; i++) { tray.ResetEffect(); tray.ApplyEffect(); }
            Assert.Equal(6, SingletonSO<GameBalance>.I.GetTraySize());
            Assert.True(tray.IsMaxUpgrade());
            Assert.Equal(6, Saving.saveData.SpentStars);
        }

        [Fact]
        public void AnUpgradeListenerTurnsTrueOnceItsUpgradeReachesTheThreshold()
        {
            var seats = Upgrade("SeatUpgrade");
            var listener = new GameObject("extra table").AddComponent<UpgradeListener>();
            listener.upgrade = seats;
            listener.stageTrueThreshold = 2;
            // With a threshold of 2, one upgrade leaves the listener false and the second turns it
            // true.
            seats.UpgradeEffect();
            Assert.False(listener.value);
            seats.UpgradeEffect();
            Assert.True(listener.value);
        }

        [Fact]
        public void AQuestStatusIsFinalOnceSetAndOnlySuccessCountsForTheStar()
        {
            var level = Level(1);
            var quest = level.sideQuest;
            new GameObject("quests").AddComponent<SideQuestManager>();
            quest.AddCount(2);
            quest.runtime.SetFailure();
            // Counts added after the failure are ignored, so the count stays 2.
            quest.AddCount(5);
            Assert.Equal(SideQuest.Status.FAILURE, quest.status);
            Assert.Equal(2, quest.count);
            // The temporary result marks the side quest completed only on SUCCESS.
            level.UpdateTempResult();
            Assert.False(level.TempSideQuestCompleted);
        }
    }
}
