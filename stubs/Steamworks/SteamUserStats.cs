// Stand-in for Steamworks.NET's SteamUserStats (Steamworks): achievements, stats and leaderboards kept across starts in steam.json in the game's data folder; what changes is printed to stderr.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        sealed class Board
        {
            public string name;
            public ELeaderboardSortMethod sort;
            public readonly Dictionary<ulong, int> scores = new Dictionary<ulong, int>();

            public bool Better(int a, int b) => sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? a < b : a > b;

            public LeaderboardEntry_t[] Ranked()
            {
                var list = sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending
                    ? scores.OrderBy(s => s.Value) : scores.OrderByDescending(s => s.Value);
                return list.Select((s, i) => new LeaderboardEntry_t { m_steamIDUser = new CSteamID(s.Key), m_nScore = s.Value, m_nGlobalRank = i + 1 }).ToArray();
            }

            public int Rank(CSteamID user) => Ranked().FirstOrDefault(e => e.m_steamIDUser == user).m_nGlobalRank;
        }

        /// What Steam keeps for the user between starts; a board's handle is its place in the list.
        sealed class Kept
        {
            public readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
            public readonly Dictionary<string, int> stats = new Dictionary<string, int>();
            public readonly List<Board> boards = new List<Board>();
        }

        static bool received;
        static string keptPath;
        static Kept kept;
        static Kept Saved
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "steam.json");
                if (path != keptPath) (keptPath, kept) = (path, File.Exists(path) ? JsonConvert.DeserializeObject<Kept>(File.ReadAllText(path)) : new Kept());
                return kept;
            }
        }
        static void Keep() { var json = JsonConvert.SerializeObject(Saved); File.WriteAllText(keptPath, json); }
        static Dictionary<string, bool> achievements => Saved.achievements;
        static Dictionary<string, int> stats => Saved.stats;
        static List<Board> boards => Saved.boards;
        static readonly List<LeaderboardEntry_t[]> downloads = new List<LeaderboardEntry_t[]>();

        /// The session ends: the next one asks for the stats again, and what Steam kept is read back.
        internal static void Shutdown() => (received, keptPath) = (false, null);

        public static bool RequestCurrentStats()
        {
            SteamAPI.Queue(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK, m_steamIDUser = SteamUser.Local }, () => received = true);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = received && achievements.GetValueOrDefault(pchName);
            return received;
        }

        public static bool SetAchievement(string pchName)
        {
            if (received && !achievements.GetValueOrDefault(pchName)) System.Console.Error.WriteLine("[Steam] achievement " + pchName);
            return received && (achievements[pchName] = true);
        }

        public static bool ClearAchievement(string pchName) => received && !(achievements[pchName] = false);

        public static bool GetStat(string pchName, out int pData)
        {
            pData = received ? stats.GetValueOrDefault(pchName) : 0;
            return received;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (received && stats.GetValueOrDefault(pchName) != nData) System.Console.Error.WriteLine($"[Steam] stat {pchName} = {nData}");
            if (received) stats[pchName] = nData;
            return received;
        }

        public static bool StoreStats()
        {
            if (received) { Keep(); SteamAPI.Queue(new UserStatsStored_t { m_eResult = EResult.k_EResultOK }); }
            return received;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (!received) return false;
            stats.Clear();
            if (bAchievementsToo) achievements.Clear();
            Keep();
            return true;
        }

        public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
        {
            int index = boards.FindIndex(b => b.name == pchLeaderboardName);
            if (index < 0)
            {
                boards.Add(new Board { name = pchLeaderboardName, sort = eLeaderboardSortMethod });
                index = boards.Count - 1;
                Keep();
            }
            return SteamAPI.Queue(new LeaderboardFindResult_t { m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)index + 1), m_bLeaderboardFound = 1 });
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            var board = boards[(int)hSteamLeaderboard.m_SteamLeaderboard - 1];
            int previous = board.Rank(SteamUser.Local);
            bool changed = eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate
                || !board.scores.TryGetValue(SteamUser.Local.m_SteamID, out var old) || board.Better(nScore, old);
            if (changed) board.scores[SteamUser.Local.m_SteamID] = nScore;
            if (changed) Keep();
            if (changed) System.Console.Error.WriteLine($"[Steam] leaderboard {board.name}: {nScore}");
            return SteamAPI.Queue(new LeaderboardScoreUploaded_t
            {
                m_bSuccess = 1, m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore, m_bScoreChanged = (byte)(changed ? 1 : 0),
                m_nGlobalRankNew = board.Rank(SteamUser.Local), m_nGlobalRankPrevious = previous,
            });
        }

        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            var ranked = boards[(int)hSteamLeaderboard.m_SteamLeaderboard - 1].Ranked();
            int own = ranked.FirstOrDefault(e => e.m_steamIDUser == SteamUser.Local).m_nGlobalRank;
            var picked = eLeaderboardDataRequest switch
            {
                ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends => ranked.Where(e => SteamFriends.Names.ContainsKey(e.m_steamIDUser)),
                ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal => ranked.Where(e => e.m_nGlobalRank >= nRangeStart && e.m_nGlobalRank <= nRangeEnd),
                _ => own == 0 ? Enumerable.Empty<LeaderboardEntry_t>() : ranked.Where(e => e.m_nGlobalRank >= own + nRangeStart && e.m_nGlobalRank <= own + nRangeEnd),
            };
            downloads.Add(picked.ToArray());
            return SteamAPI.Queue(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t((ulong)downloads.Count),
                m_cEntryCount = downloads[^1].Length,
            });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            var entries = downloads[(int)hSteamLeaderboardEntries.m_SteamLeaderboardEntries - 1];
            bool ok = index >= 0 && index < entries.Length;
            pLeaderboardEntry = ok ? entries[index] : default;
            return ok;
        }
    }
}
