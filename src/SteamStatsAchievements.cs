using Steamworks;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Keeps the Steam achievements and stats: an achievement is unlocked when its trigger event is
/// raised, a stat follows its int variable. Both are sent to Steam once the user's stats have
/// arrived, at most once a frame.
/// </summary>
public class SteamStatsAchievements : SingletonMB<SteamStatsAchievements>
{
    [SerializeField] private Achievement_t[] achievements = new Achievement_t[0];
    [SerializeField] private Stat_t[] stats = new Stat_t[0];

    public UnityEvent OnUserStatsReceivedEvent = new UnityEvent();

    private Callback<UserStatsReceived_t> _userStatsReceived;
    private bool _statsValid;
    private bool _storeStats;

    protected override void SingletonAwakened()
    {
        base.SingletonAwakened();
        if (!SteamManager.Initialized) return;

        _userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        foreach (var achievement in achievements)
        {
            achievement.triggerEvent.Register(() => Unlock(achievement));
        }

        foreach (var stat in stats)
        {
            stat.variable.Changed.Register(() => _storeStats = true);
        }

        SteamUserStats.RequestCurrentStats();
    }

    private void Unlock(Achievement_t achievement)
    {
        if (achievement.m_bAchieved) return;
        achievement.m_bAchieved = true;
        _storeStats = true;
    }

    private void OnUserStatsReceived(UserStatsReceived_t result)
    {
        if (result.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogWarning($"[Steamworks] Stats not received: {result.m_eResult}");
            return;
        }

        // Unlocks and counts made before the stats arrived are kept, and sent on the next frame.
        foreach (var achievement in achievements)
        {
            SteamUserStats.GetAchievement(achievement.m_eAchievementID.ToString(), out bool achieved);
            achievement.m_bAchieved |= achieved;
        }

        foreach (var stat in stats)
        {
            SteamUserStats.GetStat(stat.pchName, out int value);
            stat.variable.Value = Mathf.Max(stat.variable.Value, value);
        }

        _statsValid = true;
        _storeStats = true;
        OnUserStatsReceivedEvent.Invoke();
    }

    private void Update()
    {
        if (!_statsValid || !_storeStats) return;

        foreach (var achievement in achievements)
        {
            if (achievement.m_bAchieved)
            {
                SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());
            }
        }

        foreach (var stat in stats)
        {
            SteamUserStats.SetStat(stat.pchName, stat.variable.Value);
        }

        _storeStats = !SteamUserStats.StoreStats();
    }
}
