/*
 * Turns each finished shift into a leaderboard entry, queues it in save data, and posts the queue
 * to a GraphQL endpoint in one bulk mutation after a remote-configured number of days. It also
 * downloads last month's entries once and caches them by month start so scores can be read
 * offline, filtered to the current restaurant, level, language and difficulty. Awake subscribes to
 * shift end; Start initializes Unity services, signs in and requests remote config.
 * ApplyRemoteSettings then sets the auth token and view flag before it triggers the send and the
 * fetch, so both wait on config. Shared state is the SavingManager save data plus a PlayerPrefs
 * date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityAtoms.BaseAtoms;
using GraphQlClient.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RS.Util;
using UnityEngine;
using UnityEngine.Networking;
using Steamworks;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.RemoteConfig;

#region Data Structure

/// <summary>
/// One score for one play, also the element type of the bulk upload and of the cached monthly list.
/// </summary>
[Serializable]
public struct LeaderboardData
{
    public string playerId;
    public string playerName;
    public string uuid;
    /// <summary>
    /// Milliseconds, from the elapsed time times 1000 and rounded, so 12.3456 becomes 12346.
    /// </summary>
    public int completeTime;
    public int wpm;
    /// <summary>
    /// Index into the progression list, or -1 when the current progression is not in it.
    /// </summary>
    public int restaurant;
    public int level;
    public string language;
    public string difficulty;
    
    /// <summary>
    /// Equality compares only the category fields, so entries from different players with different
    /// scores in the same category count as equal.
    /// </summary>
    public static bool operator ==(LeaderboardData l1, LeaderboardData l2) => l1.restaurant == l2.restaurant && l1.level == l2.level && l1.language == l2.language && l1.difficulty == l2.difficulty;
    public static bool operator !=(LeaderboardData l1, LeaderboardData l2) => !(l1 == l2);

    /// <summary>
    /// Each ordering operator is true if either field differs that way, so time 5000 vs 4000 with
    /// wpm 60 vs 80 makes both l1 &gt; l2 and l1 &lt; l2 true.
    /// </summary>
    public static bool operator >(LeaderboardData l1, LeaderboardData l2) => l1.completeTime > l2.completeTime || l1.wpm > l2.wpm;
    public static bool operator <(LeaderboardData l1, LeaderboardData l2) => l1.completeTime < l2.completeTime || l1.wpm < l2.wpm;
}

#endregion


public partial class GlobalLeaderboard : SingletonMB<GlobalLeaderboard>
{
    /// <summary>
    /// PlayerPrefs key holding the UTC date of the last successful bulk send, read by IsNewDay.
    /// </summary>
    private const string LAST_CHECK_DATE = "LastCheckDate";

    public GraphApi newLeaderboardApi;

    EventBinding<ShiftEndedEvent> _shiftEndedBinding;

    bool _remoteConfigLoaded;
    /// <summary>
    /// Set from remote config and checked by FetchMonthlyLeaderboardData before it queries.
    /// </summary>
    bool _enabled;

    protected override void SingletonAwakened()
    {
        base.SingletonAwakened();
        // Registered in Awake and removed in SingletonDestroyed, so a shift that ends during
        // Start's async setup is still recorded.
        _shiftEndedBinding = new(OnShiftEnded);
        EventBus<ShiftEndedEvent>.Register(_shiftEndedBinding);
    }

    protected override async void SingletonStarted()
    {
        base.SingletonStarted();
        _remoteConfigLoaded = false;
        // Services are only initialized when a connection is found, but the config fetch below
        // runs either way.
        if (Utilities.CheckForInternetConnection())
        {
            await InitializeRemoteConfigAsync();
        }

        // The handler is attached before FetchConfigs is called so the completion is not missed.
        RemoteConfigService.Instance.FetchCompleted += ApplyRemoteSettings;
        RemoteConfigService.Instance.FetchConfigs(new userAttributes(), new appAttributes());

    }

    async UniTask InitializeRemoteConfigAsync()
    {
        await UnityServices.InitializeAsync();

        // An anonymous sign-in gives the PlayerId that SaveEntry stores on each entry.
        if (!AuthenticationService.Instance.IsSignedIn)
            await AuthenticationService.Instance.SignInAnonymouslyAsync();
    }

    void ApplyRemoteSettings(ConfigResponse configResponse)
    {
        TwitchSecret.botToken = RemoteConfigService.Instance.appConfig.GetString("TWITCH_SECRET");
        // The token must be set before SendQueries and the fetch, because both post through this
        // API.
        newLeaderboardApi.SetAuthToken(RemoteConfigService.Instance.appConfig.GetString("LEADERBOARD_SECRET"));
        _enabled = RemoteConfigService.Instance.appConfig.GetBool("LEADERBOARD_VIEW");
        SendQueries();
        FetchMonthlyLeaderboardData();
    }

    protected override void SingletonDestroyed()
    {
        base.SingletonDestroyed();
        EventBus<ShiftEndedEvent>.Deregister(_shiftEndedBinding);
    }

    void OnShiftEnded()
    {
        SaveEntry();
    }

    async void SendQueries()
    {
        // Throttles uploads to once per interval; entries just stay queued until then.
        if (!IsNewDay())
            return;

        if (SingletonSO<SavingManager>.I.saveData.SavedEntries.Count <= 0)
            return;

        Debug.Log("[GlobalLeaderboard] Sending Queries");
        
        // Copied to an array so the posted batch is fixed while the live list can still grow.
        var savedEntries = SingletonSO<SavingManager>.I.saveData.SavedEntries.ToArray();
        
        var newQuery = newLeaderboardApi.GetQueryByName("InsertBulk", GraphApi.Query.Type.Mutation);
        
        // With no such query the entries stay queued.
        if(newQuery == null)
            return;
        
        newQuery.SetArgs(new { datas = savedEntries });
        // The request is disposed when the method returns.
        using var request = await newLeaderboardApi.Post(newQuery);
        // A failed post keeps the queue for the next send.
        if (request.result != UnityWebRequest.Result.Success)
            return;
        // The queue is cleared once the post has gone through, and the check date is then stamped so
        // the next send waits a full interval.
        SingletonSO<SavingManager>.I.saveData.SavedEntries.Clear();
        SingletonSO<SavingManager>.I.Save();
        
        // Written with DateTime.ToString and read back with DateTime.Parse, so both use the
        // current culture's format.
        PlayerPrefs.SetString(LAST_CHECK_DATE, DateTime.UtcNow.Date.ToString());
        PlayerPrefs.Save();
    }

    void SaveEntry()
    {
        var currentProgression = SingletonSO<GlobalRef>.I.CurrentProgression;
        var currentLevel = SingletonSO<GlobalRef>.I.CurrentLevel;

        int progressionIndex = SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions.IndexOf(currentProgression);
        int levelIndex = currentProgression.progressions.IndexOf(currentLevel);
        // Rounded to whole words per minute.
        int completeTime = Mathf.RoundToInt(SingletonSO<GlobalRef>.I.timeElapsedNormal.Value * 1000);
        int wpm = Mathf.RoundToInt(SingletonSO<GlobalRef>.I.wpm.Value);
        var language = SingletonSO<GlobalRef>.I.currentLanguage.language;
        var difficulty = SingletonSO<GameBalance>.I.difficulty.Value.ToString();
        // A new GUID per entry, so each entry has a distinct uuid.
        string profileIdString = Guid.NewGuid().ToString();
        // Uses the Steam persona name when Steam is up, otherwise the saved user name.
        string steamName = SteamManager.Initialized ? SteamFriends.GetFriendPersonaName(SteamUser.GetSteamID()) : SingletonSO<SavingManager>.I.UserName;
        string playerId = steamName;

        // The authenticated PlayerId replaces the name as id; if reading it throws, the name stays
        // as the id.
        try
        {
            playerId = AuthenticationService.Instance.PlayerId;
        }
        catch { }
        
        var newEntry = new LeaderboardData()
        {
            playerId = playerId,
            playerName = steamName,
            wpm = wpm,
            completeTime = completeTime,
            uuid = profileIdString,
            restaurant = progressionIndex,
            level = levelIndex,
            language = language,
            difficulty = difficulty
        };
        
        // Queued in save data until a later successful SendQueries clears it.
        SingletonSO<SavingManager>.I.saveData.AddEntry(newEntry);
    }

    #region Retrieving Leaderboard Entry
    
    /// <summary>
    /// Reads only the cached previous-month data and filters by restaurant, level, language and
    /// difficulty; returns an empty array when that month is not cached or the type matches neither
    /// branch.
    /// </summary>
    public int[] GetGlobalScore(SteamLeaderboard.LeaderboardType type)
    {
        // The start of the range is the first day of the previous month, the same key
        // FetchMonthlyLeaderboardData caches under.
        var monthRange = GetCurrentMonthRange();
        var startMonth = monthRange.start;
        if (SingletonSO<SavingManager>.I.saveData.MonthlyLeaderboardData.ContainsKey(startMonth))
        {
            var data = SingletonSO<SavingManager>.I.saveData.MonthlyLeaderboardData[startMonth];
            var currentProgression = SingletonSO<GlobalRef>.I.CurrentProgression;
            var currentLevel = SingletonSO<GlobalRef>.I.CurrentLevel;
            var progressionIndex = SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions.IndexOf(currentProgression);
            var levelIndex = currentProgression.progressions.IndexOf(currentLevel);
            var currentLanguage = SingletonSO<GlobalRef>.I.currentLanguage.language;
            var difficulty = SingletonSO<GameBalance>.I.difficulty.Value.ToString();
            // Keeps only entries from the player's current category, matching the fields that ==
            // compares.
            var possibleData = data.Where(x => x.level == levelIndex && x.restaurant == progressionIndex && x.language == currentLanguage && x.difficulty == difficulty);
            if(type == SteamLeaderboard.LeaderboardType.Time)
                return possibleData.Select(x => x.completeTime)?.ToArray();
            if(type == SteamLeaderboard.LeaderboardType.WPM)
                return possibleData.Select(x => x.wpm)?.ToArray();
        }

        return Array.Empty<int>();
    }


    async void FetchMonthlyLeaderboardData()
    {
        if(!_enabled)
            return;
        
        var (startMonth, endMonth) = GetCurrentMonthRange();
        // Once a month is cached it is never fetched again.
        if(SingletonSO<SavingManager>.I.saveData.MonthlyLeaderboardData.ContainsKey(startMonth))
            return;

        // Falls back to 0 when the key is absent.
        int viewLimit = RemoteConfigService.Instance.appConfig.GetInt("LEADERBOARD_VIEW_COUNT", 0);
        
        var newQuery = newLeaderboardApi.GetQueryByName("GetMonthlyData", GraphApi.Query.Type.Query);
        
        if(newQuery == null)
            return;
        
        // Sends the previous-month range as a start and end date string plus the row limit.
        newQuery.SetArgs(new {filter = new {range = new {startMonth, endMonth }}, limit = viewLimit});
        
        var result = await newLeaderboardApi.Post(newQuery);
        try
        {
            // The response's data object is narrowed to the field named by the query string before
            // it is read as a list.
            var responseData = JsonConvert.DeserializeObject<List<LeaderboardData>>(RemoveData(result.downloadHandler.text, newQuery.queryString));
            // An empty response is not cached, so the fetch is tried again on the next config apply.
            if(responseData == null || responseData.Count == 0)
                return;
            SingletonSO<SavingManager>.I.saveData.MonthlyLeaderboardData[startMonth] = new (responseData);
            SingletonSO<SavingManager>.I.Save();
        }
        finally
        {
            // The request is disposed even when parsing throws; the exception still leaves this
            // async void method.
            result?.Dispose();    
        }
    }
    #endregion

    bool IsNewDay()
    {
        var savedDateString = PlayerPrefs.GetString(LAST_CHECK_DATE, "");

        if (string.IsNullOrEmpty(savedDateString))
            return true;
        
        var savedDate = DateTime.Parse(savedDateString);

        var currentDate = DateTime.UtcNow;
        
        // Whole days between today's UTC date and the saved date: saved on day 1 and now day 4
        // gives 3.
        var diff = (currentDate.Date - savedDate).Days;

        // Strict comparison: with an interval of 2, a diff of 3 sends and a diff of 2 waits; a
        // missing key reads as 0, so any later day sends.
        return diff > RemoteConfigService.Instance.appConfig.GetInt("LEADERBOARD_SEND_INTERVAL");
    }

    // Debug
    public async void debug()
    {
        
        print(GetCurrentMonthRange());
        
        
    }

    #region Util

    /// <summary>
    /// Parses the response and reserializes the token at data[queryName]; when either key is absent
    /// the result is the JSON text null, which deserializes to null.
    /// </summary>
    public static string RemoveData(string data, string queryName)
    {
        var jsonData = JObject.Parse(data);
        var filteredData = jsonData?["data"]?[queryName];
        return JsonConvert.SerializeObject(filteredData);
    }

    public static (string start, string end) GetCurrentMonthRange()
    {
        var currentDate = DateTime.UtcNow;
        var currentMonth = new DateTime(currentDate.Year, currentDate.Month, 1, 0, 0, 0, DateTimeKind.Utc);
        var lastMonth = currentMonth.AddMonths(-1);
        // Start is the first day of the previous month and end is the first day of the current
        // one; AddMonths moves January back into December of the prior year.
        return (lastMonth.ToString("yyyy-MM-dd"), currentMonth.ToString("yyyy-MM-dd"));
    }
    #endregion
}
