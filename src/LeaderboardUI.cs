/*
 * Shows a leaderboard panel with three parts: a NOW and BEST header, a list of friends' scores,
 * and a ten-bar histogram of global scores with two animated pins. ShowLeaderboard reads the
 * global scores, then awaits the user's stored best and then the friend scores, checking
 * cancellation after each step. Only after that does it touch the UI, through
 * PopulateFriendLeaderboard and PopulateGraphBar. When displayType is milliseconds, Steam scores
 * are divided by 1000 before they are shown. The bar objects are created once, kept in _graphBars,
 * reused on later calls and hidden in OnDisable.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TMPro;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardUI : MonoBehaviour
{
	[Serializable]
	public struct LeaderboardItem
	{
		public int rank;

		public string playerName;

		public float value;
	}

	[Header("Variable Reference")]
	[SerializeField]
	private FloatVariable variable;

	[Header("Graph")]
	[SerializeField]
	private TextMeshProUGUI nowText;

	[SerializeField]
	private TextMeshProUGUI bestText;

	[SerializeField]
	private Scrollbar nowPin;

	[SerializeField]
	private Scrollbar bestPin;

	[SerializeField]
	private Transform graphParent;

	[SerializeField]
	private GameObject graphBarTemplate;

	[Header("Friend List")]
	[SerializeField]
	private LeaderboardItemUI[] playerList;

	[Header("Debug")]
	[SerializeField]
	private LeaderboardItem[] friendData;

	[SerializeField]
	private Steamworks.ELeaderboardSortMethod sort;

	[SerializeField]
	private SteamLeaderboard.LeaderboardType leaderboardType;

	[SerializeField]
	private Steamworks.ELeaderboardDisplayType displayType;

	private List<GameObject> _graphBars = new List<GameObject>();

	/// <summary>
	/// If cancellation is requested, the call throws before any label, list or bar changes. The
	/// refresh flag is passed through to both Steam downloads.
	/// </summary>
	public async UniTask ShowLeaderboard(CancellationToken ct = default(CancellationToken), bool refresh = false)
	{
		if (refresh)
		{
			// Zeroing the current value makes the NOW label and the NOW pin hide further down.
			variable.Value = 0f;
		}
		int[] globalScore = global::SingletonMB<GlobalLeaderboard>.I.GetGlobalScore(leaderboardType);
		ct.ThrowIfCancellationRequested();
		int bestScore = await global::SingletonMB<SteamLeaderboard>.I.DownloadUserScore(leaderboardType, ct, refresh);
		ct.ThrowIfCancellationRequested();
		Steamworks.LeaderboardEntry_t[] entries = await global::SingletonMB<SteamLeaderboard>.I.DownloadFriendScores(leaderboardType, ct, refresh);
		ct.ThrowIfCancellationRequested();
		nowText.SetText($"NOW {variable.Value:F1}");
		// A current value of exactly 0 counts as no run, so the NOW label's parent is hidden.
		nowText.transform.parent.gameObject.SetActive(variable.Value != 0f);
		// A best of zero means no stored score, and a current value better than the stored best
		// (compared in the shown unit, lower when the board sorts ascending) replaces it, so the
		// label shows the current value in both cases.
		float shownBest = displayType == Steamworks.ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeMilliSeconds ? bestScore / 1000f : bestScore;
		// Example on an ascending millisecond board: a stored best of 12500 gives shownBest 12.5,
		// and a current value of 11.2 is lower, so the label reads BEST 11.2.
		if (bestScore == 0 || (variable.Value != 0f && (sort == Steamworks.ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? variable.Value < shownBest : shownBest < variable.Value)))
		{
			bestText.SetText($"BEST {variable.Value:F1}");
		}
		else if (displayType == Steamworks.ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeMilliSeconds)
		{
			bestText.SetText($"BEST {bestScore / 1000f:F1}");
		}
		else
		{
			bestText.SetText($"BEST {bestScore}");
		}
		PopulateFriendLeaderboard(entries);
		// bestScore is passed in its raw unit here, because PopulateGraphBar divides it by 1000
		// itself for millisecond boards.
		PopulateGraphBar(globalScore, variable.Value, bestScore);
	}

	/// <summary>
	/// Sorts the global scores into ten equal-width buckets, fills each bar in proportion to the
	/// tallest bucket, and places the pins between the bucket range's min and max.
	/// </summary>
	private void PopulateGraphBar(int[] data, float current, float best)
	{
		graphBarTemplate.SetActive(value: false);
		if (sort == Steamworks.ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending)
		{
			// On ascending boards the bar order is reversed; later in this method the pins are
			// also set to run RightToLeft to match.
			graphParent.GetComponent<HorizontalLayoutGroup>().reverseArrangement = true;
		}
		int[] scores = data;
		// With fewer than 100 global scores no histogram is built and both pins are hidden.
		if (scores.Length < 100)
		{
			nowPin.gameObject.SetActive(value: false);
			bestPin.gameObject.SetActive(value: false);
			return;
		}
		if (displayType == Steamworks.ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeMilliSeconds)
		{
			// Millisecond scores become whole seconds, rounded to the nearest integer.
			scores = data.Select((int x) => Mathf.RoundToInt(x / 1000f)).ToArray();
			best /= 1000f;
		}
		int min = ((scores.Length != 0) ? scores.Min() : 0);
		int max = ((scores.Length != 0) ? scores.Max() : 0);
		// Equal min and max would make a zero range, so max is bumped by one.
		if (min == max)
		{
			max++;
		}
		// The width is a tenth of the range, rounded up to a multiple of 5. Example: min 23 and
		// max 87 give 64/10/5 = 1.28, ceiled to 2, so the width is 10; min then floors to 20 and
		// max becomes 120.
		int bucketWidth = Mathf.CeilToInt(((float)max - min) / 10f / 5f) * 5;
		min = Mathf.FloorToInt(min / 5f) * 5;
		max = min + bucketWidth * 10;
		print($"Max: {max} Min: {min} Range: {bucketWidth}");
		Dictionary<int, List<int>> buckets = new Dictionary<int, List<int>>();
		for (int i = 0; i < 10; i++)
		{
			buckets[i] = new List<int>();
		}
		foreach (int score in scores)
		{
			// The division is integer division, and the result is clamped to 0..9. Example: score
			// 87 with min 20 and width 10 gives 67/10 = 6, so bucket 6.
			int key = Mathf.Clamp(Mathf.FloorToInt((float)((score - min) / bucketWidth)), 0, 9);
			buckets[key].Add(score);
		}
		int largestBucketCount = buckets.Max((KeyValuePair<int, List<int>> x) => x.Value.Count);
		// Bars are only added when fewer than ten exist, so repeated calls reuse the same objects.
		while (_graphBars.Count < 10)
		{
			_graphBars.Add(UnityEngine.Object.Instantiate(graphBarTemplate, graphParent));
		}
		for (int k = 0; k < 10; k++)
		{
			GameObject bar = _graphBars[k];
			bar.SetActive(value: true);
			Image barImage = bar.GetComponent<Image>();
			// Only even-indexed bars get a label, which shows that bucket's lower edge, for
			// example 20, 40, 60 with min 20 and width 10.
			string label = ((k % 2 == 0) ? string.Format("{0:F0}", min + k * bucketWidth) : "");
			bar.GetComponentInChildren<TextMeshProUGUI>().SetText(label);
			// SetLink ties the tween to this GameObject's lifetime.
			barImage.DOFillAmount((largestBucketCount > 0) ? ((float)buckets[k].Count / largestBucketCount) : 0f, 0.5f).SetLink(base.gameObject);
		}
		if (sort == Steamworks.ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending)
		{
			nowPin.direction = Scrollbar.Direction.RightToLeft;
			bestPin.direction = Scrollbar.Direction.RightToLeft;
		}
		// InverseLerp clamps the result to 0..1, so values outside [min, max] pin to the ends.
		float nowPinValue = Mathf.InverseLerp(min, max, current);
		// The best pin is placed at the larger of best and current.
		float bestPinValue = Mathf.InverseLerp(min, max, Mathf.Max(best, current));
		DOVirtual.Float(0f, nowPinValue, 1f, delegate(float x)
		{
			nowPin.value = x;
		}).SetLink(base.gameObject);
		DOVirtual.Float(0f, bestPinValue, 1f, delegate(float x)
		{
			bestPin.value = x;
		}).SetLink(base.gameObject);
		nowPin.gameObject.SetActive(variable.Value != 0f);
		bestPin.gameObject.SetActive(value: true);
		// Moving the pins to the end of the sibling list draws them above the bars.
		nowPin.transform.SetAsLastSibling();
		bestPin.transform.SetAsLastSibling();
	}

	/// <summary>
	/// Fills the preset slots in entry order, using index + 1 as the rank. Entries beyond the
	/// number of slots are ignored, and slots beyond the number of entries are left as they were.
	/// </summary>
	private void PopulateFriendLeaderboard(Steamworks.LeaderboardEntry_t[] entries)
	{
		for (int i = 0; i < entries.Length; i++)
		{
			if (i >= playerList.Length)
			{
				continue;
			}
			// An entry with a SteamID of 0 hides its slot instead of filling it.
			if (entries[i].m_steamIDUser.m_SteamID == 0L)
			{
				playerList[i].gameObject.SetActive(value: false);
				continue;
			}
			string friendPersonaName = Steamworks.SteamFriends.GetFriendPersonaName(entries[i].m_steamIDUser);
			int score = entries[i].m_nScore;
			string scoreText = "";
			bool isMine = entries[i].m_steamIDUser == Steamworks.SteamUser.GetSteamID();
			// If the user's own entry has a score of 0, the slot shows the current run value in
			// its place.
			if (isMine && score == 0)
			{
				scoreText = $"{variable.Value:F1}";
			}
			else if (displayType == Steamworks.ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeMilliSeconds)
			{
				scoreText = $"{entries[i].m_nScore / 1000f:F1}";
			}
			else
			{
				scoreText = $"{entries[i].m_nScore}";
			}
			playerList[i].Setup(i + 1, friendPersonaName, scoreText, isMine);
		}
	}

	/// <summary>
	/// Bars hidden here are turned back on one by one in PopulateGraphBar.
	/// </summary>
	private void OnDisable()
	{
		_graphBars.ForEach(delegate(GameObject x)
		{
			x.SetActive(value: false);
		});
	}
}
