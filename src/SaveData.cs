/*
 * Serializable player progress: level results, upgrade stages, tutorials, generic key/value state,
 * unlocked wiki entries, endless settings, dish and side-quest counters, and leaderboard scores.
 * Every collection is created lazily by its public getter, so callers never get null. Star totals
 * are recomputed on each access from level and upgrade data. Most lookups are keyed by asset name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.LevelManagement;
using static Core.LevelManagement.Level;
using I2.Loc;
using UnityAtoms;
using UnityEngine;
using UnityEngine.Serialization;
using AtomBaseVariable = UnityAtoms.AtomBaseVariable;

[Serializable]
public class SaveData
{
    /// <summary>
    /// FormerlySerializedAs lets data saved under the old field names still load into these fields.
    /// </summary>
    [SerializeField, FormerlySerializedAs("LevelDatas")]
    private Dictionary<string, LevelData> _LevelDatas;

    [SerializeField, FormerlySerializedAs("UpgradeDatas")]
    private Dictionary<string, AbstractUpgradeEffect.UpgradeData> _UpgradeDatas;

    [SerializeField, FormerlySerializedAs("TutorialIsDones")]
    private Dictionary<string, bool> _TutorialIsDones;

    [Serializable]
    public class DictStringObject : SerializedDictionary<string, object>
    {
    }

    [SerializeField, FormerlySerializedAs("State")]
    private Dictionary<string, object> _State;

    [SerializeField, FormerlySerializedAs("UnlockedWikis")]
    private List<string> _UnlockedWikis;

    [SerializeField, FormerlySerializedAs("EndlessData")]
    private EndlessSettings.EndlessData _EndlessData;

    [SerializeField, FormerlySerializedAs("DishServed")]
    private Dictionary<string, int> _DishServed;

    /// <summary>
    /// Sums each level's best star count including side quests, recomputed on every access.
    /// </summary>
    public int TotalStars => LevelDatas.Aggregate(0,
        (total, levelData) => { return total + levelData.Value.BestStarObtainedWithSideQuest; });

    /// <summary>
    /// Sums the costs of the stages each upgrade has reached, stopping at the end of its cost list.
    /// Example: costs [2, 3, 5] give 5 at stage 2 and 10 at stage 5.
    /// </summary>
    public int SpentStars => UpgradeDatas.Aggregate(0, (total, upgradeData) =>
    {
        for (var x = 0; x < upgradeData.Value.CurrentStage; x++)
        {
            if (x >= upgradeData.Value.UpgradeCosts.Count) break;
            total += upgradeData.Value.UpgradeCosts[x];
        }

        return total;
    });

    /// <summary>
    /// Clamped at zero, so spending more than was earned reads as 0 available rather than a
    /// negative number.
    /// </summary>
    public int AvailableStars => Mathf.Max(0, TotalStars - SpentStars);

    public Dictionary<string, LevelData> LevelDatas => _LevelDatas ??= new Dictionary<string, LevelData>();
    public Dictionary<string, AbstractUpgradeEffect.UpgradeData> UpgradeDatas => _UpgradeDatas ??= new Dictionary<string, AbstractUpgradeEffect.UpgradeData>();
    public Dictionary<string, bool> TutorialIsDones => _TutorialIsDones ??= new Dictionary<string, bool>();
    public Dictionary<string, object> State => _State ??= new Dictionary<string, object>();
    public List<string> UnlockedWikis => _UnlockedWikis ??= new List<string>();
    public EndlessSettings.EndlessData EndlessData => _EndlessData ??= new EndlessSettings.EndlessData();
    public Dictionary<string, int> DishServed => _DishServed ??= new Dictionary<string, int>();

    /// <summary>
    /// Leaderboard save data by leaderboard ID
    /// </summary>
    private Dictionary<Steamworks.SteamLeaderboard_t, int> _leaderboardEntry;
    public Dictionary<Steamworks.SteamLeaderboard_t, int> LeaderboardEntry => _leaderboardEntry ??= new Dictionary<Steamworks.SteamLeaderboard_t, int>();

    private Dictionary<string, int> _sideQuestComplete;

    public Dictionary<string, int> SideQuestComplete => _sideQuestComplete ?? (_sideQuestComplete = new Dictionary<string, int>());

    private HashSet<LeaderboardData> _savedEntries;
    private Dictionary<string, HashSet<LeaderboardData>> _monthlyLeaderboardData;

    public HashSet<LeaderboardData> SavedEntries => _savedEntries ?? (_savedEntries = new HashSet<LeaderboardData>());
    public Dictionary<string, HashSet<LeaderboardData>> MonthlyLeaderboardData => _monthlyLeaderboardData ?? (_monthlyLeaderboardData = new Dictionary<string, HashSet<LeaderboardData>>());

    /// <summary>
    /// Creates and stores an empty entry on first request, so the returned object is always the
    /// stored one and edits to it persist. Assets with the same name share an entry.
    /// </summary>
    public LevelData GetLevelData(Level level)
    {
        if (!LevelDatas.ContainsKey(level.name))
        {
            LevelDatas[level.name] = new LevelData();
        }

        return LevelDatas[level.name];
    }

    public AbstractUpgradeEffect.UpgradeData GetUpgradeData(AbstractUpgradeEffect upgrade)
    {
        if (!UpgradeDatas.ContainsKey(upgrade.name))
        {
            UpgradeDatas[upgrade.name] = new AbstractUpgradeEffect.UpgradeData();
        }

        return UpgradeDatas[upgrade.name];
    }

    public void SaveState(string key, object state)
    {
        State[key] = state;
    }

    /// <summary>
    /// Returns null for a missing key.
    /// </summary>
    public object LoadState(string key)
    {
        State.TryGetValue(key, out var value);

        return value;
    }

    public void SaveVariable(AtomBaseVariable variable)
    {
        SaveState(variable.name, variable.BaseValue);
    }

    /// <summary>
    /// A stored null leaves the variable unchanged, the same as a missing key.
    /// </summary>
    public void LoadVariable(AtomBaseVariable variable)
    {
        var loadedState = LoadState(variable.name);

        if (loadedState != null)
        {
            variable.BaseValue = loadedState;
        }
    }

    public void SaveVariable<T>(AtomBaseVariable<T> variable)
    {
        SaveState(variable.name, variable.Value);
    }

    public void LoadVariable<T>(AtomBaseVariable<T> variable)
    {
        var loadedState = LoadState(variable.name);

        // The value is applied only when the stored object is exactly a T. For example, a boxed
        // int saved earlier is ignored by a float variable.
        if (loadedState is T state)
        {
            variable.Value = state;
        }
    }

    public bool IsContentUnlocked(ILockableWiki lockable)
    {
        return IsContentUnlocked(lockable.Guid);
    }

    public bool IsContentUnlocked(string guid)
    {
        return UnlockedWikis.Any(x => x == guid);
    }

    public void UnlockContent(ILockableWiki lockable)
    {
        UnlockContent(lockable.Guid);
    }

    /// <summary>
    /// Guids already in the list are skipped, so the list holds each guid once.
    /// </summary>
    public void UnlockContent(string guid)
    {
        if (IsContentUnlocked(guid))
        {
            return;
        }

        UnlockedWikis.Add(guid);
    }

    /// <summary>
    /// A missing dish counts as 0, so the first AddDishServed stores 1.
    /// </summary>
    public int GetDishServed(FinalNode finalNode) => DishServed.GetValueOrDefault(finalNode.name);
    public void AddDishServed(FinalNode finalNode) => DishServed[finalNode.name] = GetDishServed(finalNode) + 1;

    public void SaveLeaderboardEntry(Steamworks.SteamLeaderboard_t leaderboard, int score, bool ascending = false)
    {
        // Keeps only the best score. By default a higher score replaces the stored one; with
        // ascending a lower one does. The first score is always stored. Example: stored 50,
        // ascending false, so 60 replaces it and 40 does not.
        if (!LeaderboardEntry.TryGetValue(leaderboard, out var currentScore) || (ascending ? score < currentScore : score > currentScore))
        {
            LeaderboardEntry[leaderboard] = score;
        }
    }

    public int GetSideQuestDone(SideQuest sideQuest)=> SideQuestComplete.GetValueOrDefault(sideQuest.name);
    public void AddSideQuestDone(SideQuest sideQuest) => SideQuestComplete[sideQuest.name] = GetSideQuestDone(sideQuest) + 1;

    public void AddEntry(LeaderboardData entry)
    {
        // When an equal entry already exists, every entry that compares less than the new one is
        // removed before the add.
        if (SavedEntries.Any(x => x == entry))
        {
            SavedEntries.RemoveWhere(x => x < entry);
        }
        SavedEntries.Add(entry);
    }
}
