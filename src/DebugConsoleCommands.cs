/*
 * Registers in-game debug console commands that rename words on scene objects, toggle cameras, HUD
 * and UI, jump to or win levels, spawn rats, customers and mini games, reset Steam stats, and max
 * out saved level scores. Every command is a static method the console calls by its registered
 * name, so the commands carry no per-instance state. Most of them reach the game through the
 * GlobalRef scriptable singleton or scene singletons. The only shared fields are the two statics
 * filled in Awake.
 */
using UnityEngine;
using System;
using IngameDebugConsole;
using Core.Words;
using Sirenix.OdinInspector;
using System.Linq;
using UnityAtoms;
using Core.Dish;
using Core;
using Steamworks;

public class DebugConsoleCommands : MonoBehaviour {
    /* TRY TO AVOID REFERENCING SINGLETONE STATIC INSTANCES IN THIS CLASS,
     * THINK ABOUT HOW IT WOULD WORK IF THE RESPECTIVE CLASS WAS NOT INSTANTIATED YET AT ALL*/

    private static CanvasGroup cg;
    private static DebugLogManager debug;
    /// <summary>
    /// Runs once per instance, and the static cg and debug fields are overwritten by whichever
    /// instance wakes last. Unity defers Destroy until the end of the frame, so both assignments
    /// still run when the console is disabled.
    /// </summary>
    private void Awake() {
        if (!SingletonSO<GlobalRef>.I.HasDebugConsole.Value) {
            Destroy(this.gameObject);
        }
        cg = GetComponent<CanvasGroup>();
        debug = GetComponent<DebugLogManager>();
    }

    /// <summary>
    /// The name is matched case-insensitively as a substring of the GameObject name, and the first
    /// match wins. For example, "stack" hits an object named "WordStack_Left". Only objects that
    /// FindObjectsOfType returns are searched, in whatever order it returns them.
    /// </summary>
    [ConsoleMethod("changeWord", "")]
    public static void ChangeWord(string name, string word) {
        name = name.ToLower();
        WordStack wordStack = FindObjectsOfType<WordStack>().FirstOrDefault(wordStack => wordStack.name.ToLower().Contains(name));
        if (wordStack == null) {
            Debug.LogWarning(name + " doesn't exist");
            return;
        }
        wordStack.wordObject.SetConstantText(word);
    }

    [ConsoleMethod("changeItemWord", "")]
    public static void ChangeItemWord(string name, string word) {
        name = name.ToLower();
        ItemPicker picker = FindObjectsOfType<ItemPicker>().FirstOrDefault(itemPicker => itemPicker.name.ToLower().Contains(name));
        if (picker == null) {
            Debug.LogWarning(name + " doesn't exist");
            return;
        }
        picker.wordObject.SetConstantText(word);
    }

    /// <summary>
    /// The local cg shadows the static CanvasGroup field and has nothing to do with it.
    /// </summary>
    [ConsoleMethod("changeCustomerWord", "")]
    public static void ChangeCustomerWord(string name, string word) {
        name = name.ToLower();
        CustomerGroup cg = FindObjectsOfType<CustomerGroup>().FirstOrDefault(cg => cg.name.ToLower().Contains(name));
        if (cg == null) {
            Debug.LogWarning(name + " doesn't exist");
            return;
        }
        cg.wordObject.SetConstantText(word);
    }

    /// <summary>
    /// Only one Rat is looked up, so with several rats only the one Unity returns first is renamed.
    /// </summary>
    [ConsoleMethod("changeRatWord", "")]
    public static void ChangeRatWord(string word) {
        Rat rat = FindObjectOfType<Rat>();
        if (rat == null) {
            Debug.LogWarning("Rat doesn't exist");
            return;
        }
        rat.wordObject.SetConstantText(word);
    }

    /// <summary>
    /// The HUD is hidden while the debug camera is on and shown again when it is turned off.
    /// </summary>
    [ConsoleMethod("toggleDebugCamera", "")]
    public static void ToggleDebugCamera(bool toggle) {
        DebugCamera.I.gameObject.SetActive(toggle);
        ToggleHUD(!toggle);
    }

    [ConsoleMethod("toggleUI", "")]
    public static void ToggleUI(bool toggle) {
        SingletonSO<GlobalRef>.I.uiCamera.gameObject.SetActive(toggle);
    }

    /// <summary>
    /// This overload shares the "toggleUI" name with the bool version and flips the UI camera's
    /// current active state when called with no argument.
    /// </summary>
    [ConsoleMethod("toggleUI", "")]
    public static void ToggleUI() {
        SingletonSO<GlobalRef>.I.uiCamera.gameObject.SetActive(!SingletonSO<GlobalRef>.I.uiCamera.gameObject.activeSelf);
    }

    [ConsoleMethod("toggleHUD", "")]
    public static void ToggleHUD(bool toggle) {
        HUD.I.ToggleHUD(toggle);
    }

    [ConsoleMethod("toggleInputPreview", "Toggle input preview")]
    public static void ToggleInputPreview(bool toggle) {
        TypingDisplayManager.I.ToggleInputPreview(toggle);
    }

    [ConsoleMethod("toggleDebug", "Toggle debug interface")]
    public static void ToggleDebug(bool toggle) {
        if (toggle) {
            DebugLogManager.Instance.ShowLogWindow();
        } else {
            DebugLogManager.Instance.HideLogWindow();
        }
    }

    [ConsoleMethod("changeLanguage", "Change In Game Language")]
    public static void ChangeLanguage(string language) {
        I2.Loc.LocalizationManager.CurrentLanguage = language;
    }

    /// <summary>
    /// Chapter and level arguments are 1-based and are shifted down by one before indexing. For
    /// example, "startLevel 2 3" takes progression [1] and level index 2. The current progression
    /// is set before PlayLevel.
    /// </summary>
    [ConsoleMethod("startLevel", "Start a level")]
    public static void StartLevel(int chapterIndex, int levelIndex) {
        Core.LevelManagement.LevelProgression progression = SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions[chapterIndex - 1];
        if (progression == null) {
            Debug.Log($"Chapter index {chapterIndex} not found!");
            return;
        }
        Core.LevelManagement.Level level = progression.GetLevel(levelIndex - 1);
        if (level == null) {
            Debug.Log($"Level {levelIndex} not found!");
            return;
        }
        SingletonSO<GlobalRef>.I.CurrentProgression = progression;
        SingletonSO<GlobalRef>.I.PlayLevel(level, null);
    }

    /// <summary>
    /// Setting totalSales to the level's MaxGoal before force-closing makes the close-out see a
    /// full score. The command does nothing when no default updater exists.
    /// </summary>
    [ConsoleMethod("win", "Win a level")]
    public static void win() {
        /* auto win */
        if (RestaurantManager.I.defaultUpdater == null) {
            return;
        }
        SingletonSO<GlobalRef>.I.totalSales.Value = SingletonSO<GlobalRef>.I.CurrentLevel.MaxGoal;
        RestaurantManager.I.defaultUpdater.ForceCloseRestaurant();
    }

    [ConsoleMethod("spawnRat", "Spawns a rat")]
    public static void SpawnRat() {
        RestaurantManager.I.SpawnRat();
    }

    [ConsoleMethod("spawnCustomer", "Spawns a random customer")]
    public static void SpawnCustomer() {
        // The boolean flag and the group size (1 or 2) are each chosen on a separate 50% roll. The
        // group spawns at the restaurant door's transform.
        CustomerGroup.Spawn(SingletonSO<GlobalRef>.I.customerTypes.GetRandom(), UnityEngine.Random.value < .5, UnityEngine.Random.value < .5 ? 1 : 2, RestaurantManager.I.door.transform);
    }

    [ConsoleMethod("resetAchievement", "Reset an achievement")]
    public static void ResetAchievement(string achId) {
        SteamUserStats.ClearAchievement(achId);
    }

    [ConsoleMethod("resetAllStats", "Reset all stats and achievements")]
    public static void ResetAllStats() {
        // The true argument clears achievements along with stats. RequestCurrentStats then asks
        // Steam for the reset values.
        SteamUserStats.ResetAllStats(true);
        SteamUserStats.RequestCurrentStats();
    }

    [ConsoleMethod("changeMenuState", "Reset all stats and achievements")]
    public static void ChangeMenuState(string state) {
        // Enum.TryParse is case-sensitive here, so an unknown or miscased state is silently
        // ignored, as is a missing "global" blackboard.
        if (Enum.TryParse(state, out UIMenuState menuState)) {
            NodeCanvas.Framework.GlobalBlackboard blackboard = NodeCanvas.Framework.GlobalBlackboard.Find("global");
            if (blackboard) {
                blackboard.SetVariableValue("menuState", menuState);
            }
        }
    }

    /// <summary>
    /// First throws when no mini game name contains the given text. The match is case-sensitive.
    /// </summary>
    [ConsoleMethod("spawnMiniGame", "Spawn a mini game")]
    public static void OpenMiniGame(string miniGameName) {
        Instantiate(SingletonSO<GlobalRef>.I.miniGames
            .First(x => x.name.Contains(miniGameName)));
    }

    /// <summary>
    /// Both indices are 1-based, like startLevel. The level gets its MaxGoal as a temporary result,
    /// and the game saves immediately.
    /// </summary>
    [ConsoleMethod("maxScoreLevel", "Set to max score for a level")]
    public static void MaxScoreLevel(int progression, int level) {
        Core.LevelManagement.Level l = SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions[progression - 1].GetLevel(level - 1);
        l.SetTempResult(l.MaxGoal, true, 1);
        SingletonSO<SavingManager>.I.Save();
    }

    /// <summary>
    /// Every level in every progression is updated first, then a single Save writes them all.
    /// </summary>
    [ConsoleMethod("maxScoreAllLevels", "Set to max score for all levels")]
    public static void MaxScoreAllLevels() {
        foreach (Core.LevelManagement.LevelProgression progression in SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions) {
            foreach (Core.LevelManagement.Level level in progression.progressions) {
                level.SetTempResult(level.MaxGoal, true, 1);
            }
        }
        SingletonSO<SavingManager>.I.Save();
    }
}
