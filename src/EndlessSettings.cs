/*
 * Holds the tunable variables for endless mode and exposes the saved endless choices. The enabled
 * customers, upgrade levels and dishes are read through SavingManager's save data. Editing those
 * dictionaries therefore changes the save data itself.
 */
using System;
using System.Collections.Generic;
using UnityAtoms.BaseAtoms;
using UnityEngine;

[CreateAssetMenu]
public class EndlessSettings : SingletonSO<EndlessSettings>
{
    public IntVariable restaurantIndex;

    public IntVariable maxCustomerGroup;
    public IntVariable maxDineInOrder;
    public IntVariable maxTakeOutOrder;

    public BoolVariable enableRat;
    public BoolVariable enableCustomerPatience;
    public BoolVariable enableMinigameTimer;

    public FloatVariable globalSpeed;
    public FloatVariable wordLength;

    public FloatVariable customerSpawnRate;
    public FloatVariable ratSpawnRate;

    /// <summary>
    /// Looked up with GetClamp on the global level progressions, using the current restaurant index
    /// value.
    /// </summary>
    public Core.LevelManagement.LevelProgression endlessProgression => SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions
        .GetClamp(restaurantIndex.Value);

    /// <summary>
    /// Null when no progression is found.
    /// </summary>
    public Core.LevelManagement.LevelType endlessLevelType => endlessProgression?.levelType;

    /// <summary>
    /// Re-read from the saving manager on every access, so it follows whatever save data is loaded
    /// at the time.
    /// </summary>
    public EndlessData data => SingletonSO<SavingManager>.I.saveData.EndlessData;
    public Dictionary<string, bool> enabledCustomers => data.enabledCustomers;
    public Dictionary<string, int> enabledUpgrades => data.enabledUpgrades;
    public Dictionary<string, bool> enabledDishes => data.enabledDishes;

    Core.LevelManagement.Level endlessLevel;

    public Core.LevelManagement.Level GetEndlessLevel()
    {
        // One Level instance is created lazily and reused. Every call marks it endless again and
        // reruns SetupWave, so callers share the same object.
        if (endlessLevel == null) endlessLevel = ScriptableObject.CreateInstance<Core.LevelManagement.Level>();
        endlessLevel.isEndless = true;
        endlessLevel.SetupWave();
        return endlessLevel;
    }

    [Serializable]
    public class EndlessData
    {
        private Dictionary<string, bool> _enabledCustomers;
        private Dictionary<string, int> _enabledUpgrades;
        private Dictionary<string, bool> _enabledDishes;

        /// <summary>
        /// The getters create empty dictionaries on first use, so they never return null even when
        /// the backing fields were not filled by deserialization.
        /// </summary>
        public Dictionary<string, bool> enabledCustomers => _enabledCustomers ??= new Dictionary<string, bool>();
        public Dictionary<string, int> enabledUpgrades => _enabledUpgrades ??= new Dictionary<string, int>();
        public Dictionary<string, bool> enabledDishes => _enabledDishes ??= new Dictionary<string, bool>();
    }
}
