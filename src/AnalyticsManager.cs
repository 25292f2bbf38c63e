/*
 * Reports level completions to Unity Analytics when the serialized enableAnalytics flag is set,
 * and does nothing otherwise. Start sets the analytics user id from SavingManager's UserName and
 * initializes Unity Services, logging any failure as a warning instead of throwing.
 * LevelCompletedCustomEvent collects progression, level, score, stars and difficulty from the
 * global singletons, records them as a levelCompleted event and flushes at once.
 */
using System;
using Core.LevelManagement;
using Cysharp.Threading.Tasks;
using Unity.Services.Analytics;
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager : SingletonMB<AnalyticsManager>
{
    [SerializeField] private bool enableAnalytics;

    private async void Start()
    {
        if (!enableAnalytics) return;

        try
        {
            // The custom user id is assigned before services initialize.
            AnalyticsSessionInfo.customUserId = SingletonSO<SavingManager>.I.UserName;

            await UnityServices.InitializeAsync();
        }
        catch (Exception exception)
        {
            Debug.LogWarning(exception.ToString());
        }
    }

    public void LevelCompletedCustomEvent()
    {
        if (!enableAnalytics) return;

        var progression = SingletonSO<GlobalRef>.I.CurrentProgression;
        // The zero-based index from the progression is shifted to one-based, so the first level of
        // a progression named "Main" is reported as "Main-1".
        var levelIndex = progression.GetCurrentLevelIndex(SingletonSO<GlobalRef>.I.CurrentLevel) + 1;
        var star = SingletonSO<GlobalRef>.I.CurrentLevel.TempStarObtained;
        var difficulty = (int)SingletonSO<GameBalance>.I.difficulty.Value;
        var ev = new LevelCompletedEvent
        {
            levelName = $"{progression.name}-{levelIndex}",
            levelScore = SingletonSO<GlobalRef>.I.totalSales.Value,
            levelStar = star,
            difficulty = difficulty,
            userTag = SingletonSO<SavingManager>.I.UserName
        };

        AnalyticsService.Instance.RecordEvent(ev);
        // Flushing right after recording sends the event immediately rather than waiting for the
        // service's own upload.
        AnalyticsService.Instance.Flush();
    }

    public void PerfectedLevelCustomEvent()
    {
    }

    /// <summary>
    /// Each parameter is write-only: assigning a property stores it under the same name on the
    /// levelCompleted event through SetParameter.
    /// </summary>
    public class LevelCompletedEvent : Unity.Services.Analytics.Event
    {
        public LevelCompletedEvent() : base("levelCompleted")
        {
        }

        public string levelName
        {
            set { SetParameter("levelName", value); }
        }

        public int levelScore
        {
            set { SetParameter("levelScore", value); }
        }

        public int levelStar
        {
            set { SetParameter("levelStar", value); }
        }

        public int difficulty
        {
            set { SetParameter("difficulty", value); }
        }

        public string userTag
        {
            set { SetParameter("userTag", value); }
        }
    }
}
