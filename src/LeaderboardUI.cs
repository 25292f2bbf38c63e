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

/// <summary>
/// Shows the player's current and best result on one leaderboard, a list of friends' scores and a
/// ten-bar histogram of all players' scores.
/// </summary>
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

	public async UniTask ShowLeaderboard(CancellationToken ct = default(CancellationToken), bool refresh = false)
	{
		if (refresh)
		{
			// A refresh clears the shown current value so a stale result from an earlier level is
			// not displayed or compared.
			variable.Value = 0f;
		}
		int[] globalScore = global::SingletonMB<GlobalLeaderboard>.I.GetGlobalScore(leaderboardType);
		ct.ThrowIfCancellationRequested();
		int bestScore = await global::SingletonMB<SteamLeaderboard>.I.DownloadUserScore(leaderboardType, ct, refresh);
		ct.ThrowIfCancellationRequested();
		Steamworks.LeaderboardEntry_t[] entries = await global::SingletonMB<SteamLeaderboard>.I.DownloadFriendScores(leaderboardType, ct, refresh);
		ct.ThrowIfCancellationRequested();
		nowText.SetText($"NOW {variable.Value:F1}");
		nowText.transform.parent.gameObject.SetActive(variable.Value != 0f);
		// A best of zero means no stored score, and a current value better than the stored best
		// (compared in the shown unit, lower when the board sorts ascending) replaces it, so the
		// label shows the current value in both cases.
		float shownBest = displayType == Steamworks.ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeMilliSeconds ? (float)bestScore / 1000f : bestScore;
		if (bestScore == 0 || (variable.Value != 0f && (sort == Steamworks.ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? variable.Value < shownBest : shownBest < variable.Value)))
		{
			bestText.SetText($"BEST {variable.Value:F1}");
		}
		else if (displayType == Steamworks.ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeMilliSeconds)
		{
			// Millisecond scores are shown in seconds, e.g. 12345 becomes "BEST 12.3".
			float num = (float)bestScore / 1000f;
			bestText.SetText($"BEST {num:F1}");
		}
		else
		{
			bestText.SetText($"BEST {bestScore}");
		}
		PopulateFriendLeaderboard(entries);
		PopulateGraphBar(globalScore, variable.Value, bestScore);
	}

	private void PopulateGraphBar(int[] data, float current, float best)
	{
		graphBarTemplate.SetActive(value: false);
		if (sort == Steamworks.ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending)
		{
			graphParent.GetComponent<HorizontalLayoutGroup>().reverseArrangement = true;
		}
		int[] array = data;
		// Fewer than 100 global scores hides both pins and draws no bars.
		if (array.Length < 100)
		{
			nowPin.gameObject.SetActive(value: false);
			bestPin.gameObject.SetActive(value: false);
			return;
		}
		if (displayType == Steamworks.ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeMilliSeconds)
		{
			// Time boards are bucketed in whole seconds, so best is scaled the same way while
			// current is used as is.
			array = data.Select((int x) => Mathf.RoundToInt((float)x / 1000f)).ToArray();
			best /= 1000f;
		}
		int num = ((array.Length != 0) ? array.Min() : 0);
		int num2 = ((array.Length != 0) ? array.Max() : 0);
		// Equal min and max would give a zero range and a division by zero when bucketing.
		if (num == num2)
		{
			num2++;
		}
		// The bucket width is a tenth of the spread rounded up to a multiple of 5, and min is
		// floored to a multiple of 5. Example: min 37, max 158 gives width ceil(12.1/5)*5 = 15,
		// min 35, max 185.
		int num3 = Mathf.CeilToInt(((float)num2 - (float)num) / 10f / 5f) * 5;
		num = Mathf.FloorToInt((float)num / 5f) * 5;
		num2 = num + num3 * 10;
		print($"Max: {num2} Min: {num} Range: {num3}");
		Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>();
		for (int i = 0; i < 10; i++)
		{
			dictionary[i] = new List<int>();
		}
		foreach (int item2 in array)
		{
			// The integer division floors before the cast, and the clamp keeps values at or past
			// the top edge in the last bucket.
			int key = Mathf.Clamp(Mathf.FloorToInt((float)((item2 - num) / num3)), 0, 9);
			dictionary[key].Add(item2);
		}
		// The fullest bucket sets the scale, so its bar fills completely and others fill in
		// proportion.
		int num4 = dictionary.Max((KeyValuePair<int, List<int>> x) => x.Value.Count);
		// Bars are created once and reused on later calls.
		while (_graphBars.Count < 10)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(graphBarTemplate, graphParent);
			_graphBars.Add(gameObject);
		}
		for (int k = 0; k < 10; k++)
		{
			GameObject gameObject2 = _graphBars[k];
			gameObject2.SetActive(value: true);
			Image component = gameObject2.GetComponent<Image>();
			// Only every other bar is labelled with its lower edge.
			string text = ((k % 2 == 0) ? string.Format("{0:F0}", num + k * num3) : "");
			gameObject2.GetComponentInChildren<TextMeshProUGUI>().SetText(text);
			component.DOFillAmount((num4 > 0) ? ((float)dictionary[k].Count / (float)num4) : 0f, 0.5f).SetLink(base.gameObject);
		}
		if (sort == Steamworks.ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending)
		{
			nowPin.direction = Scrollbar.Direction.RightToLeft;
			bestPin.direction = Scrollbar.Direction.RightToLeft;
		}
		float b = Mathf.InverseLerp(num, num2, current);
		// The best pin never sits below the current pin.
		float value = Mathf.InverseLerp(num, num2, Mathf.Max(best, current));
		DOVirtual.Float(0f, b, 1f, delegate(float x)
		{
			nowPin.value = x;
		}).SetLink(base.gameObject);
		DOVirtual.Float(0f, value, 1f, delegate(float x)
		{
			bestPin.value = x;
		}).SetLink(base.gameObject);
		nowPin.gameObject.SetActive(variable.Value != 0f);
		bestPin.gameObject.SetActive(value: true);
		nowPin.transform.SetAsLastSibling();
		bestPin.transform.SetAsLastSibling();
	}

	private void PopulateFriendLeaderboard(Steamworks.LeaderboardEntry_t[] entries)
	{
		for (int i = 0; i < entries.Length; i++)
		{
			// Entries beyond the available rows are skipped.
			if (i >= playerList.Length)
			{
				continue;
			}
			// A zero Steam ID marks an empty entry, and its row is hidden.
			if (entries[i].m_steamIDUser.m_SteamID == 0L)
			{
				playerList[i].gameObject.SetActive(value: false);
				continue;
			}
			string friendPersonaName = Steamworks.SteamFriends.GetFriendPersonaName(entries[i].m_steamIDUser);
			int num = entries[i].m_nScore;
			string item = "";
			bool flag = entries[i].m_steamIDUser == Steamworks.SteamUser.GetSteamID();
			// The player's own zero score means no upload yet, so the local current value is
			// shown.
			if (flag && num == 0)
			{
				item = $"{variable.Value:F1}";
			}
			else if (displayType == Steamworks.ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeMilliSeconds)
			{
				item = $"{(float)entries[i].m_nScore / 1000f:F1}";
			}
			else
			{
				item = $"{entries[i].m_nScore}";
			}
			// Rank is the position in the downloaded array, starting at 1.
			playerList[i].Setup(i + 1, friendPersonaName, item, flag);
		}
	}

	private void OnDisable()
	{
		_graphBars.ForEach(delegate(GameObject x)
		{
			x.SetActive(value: false);
		});
	}
}
