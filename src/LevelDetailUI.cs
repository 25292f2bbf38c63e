/*
 * Fills the level detail panel from GlobalRef's current level and progression each time the panel
 * is enabled: code label, title, description, best sale, side-quest star and scorebar. The
 * leaderboard is shown only when the level's current best is a winning one and Steam is
 * initialized; in that case the notepad widens once the leaderboard's callback runs. The start
 * button sets the menu state and plays the stored level.
 */
using Core;
using Core.LevelManagement;
using DG.Tweening;
using I2.Loc;
using MB_Scripts;
using NodeCanvas.Framework;
using ParadoxNotion;
using TMPro;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using WordMatch;

public class LevelDetailUI : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI levelText;

	[SerializeField]
	private TextMeshProUGUI levelTitleText;

	[SerializeField]
	private TextMeshProUGUI highScoreValueText;

	[SerializeField]
	private TextMeshProUGUI levelDescriptionText;

	[SerializeField]
	private SpriteState questStar;

	[SerializeField]
	private ButtonKeyObject start;

	[SerializeField]
	private ScorebarUI scorebar;

	[SerializeField]
	private ButtonKeyObject backButton;

	[SerializeField]
	private RectTransform notepadTransform;

	[SerializeField]
	private LeaderboardManager leaderboardGameObject;

	public LocalizedString levelLocalizedString;

	private Level _level;

	/// <summary>
	/// The listener is added in Start and removed in OnDestroy, so it stays attached while the
	/// panel is disabled and enabled again.
	/// </summary>
	private void Start()
	{
		start.OnKeyPressed.AddListener(LoadLevel);
	}

	private void OnDestroy()
	{
		start.OnKeyPressed.RemoveListener(LoadLevel);
	}

	private void OnEnable()
	{
		_level = global::SingletonSO<GlobalRef>.I.CurrentLevel;
		LevelProgression currentProgression = global::SingletonSO<GlobalRef>.I.CurrentProgression;
		int levelProgressionIndex = global::SingletonSO<GlobalRef>.I.levelProgressions.levelProgressions.IndexOf(currentProgression);
		int levelIndex = currentProgression.progressions.IndexOf(_level);
		if (_level == null)
		{
			return;
		}
		// Both indexes are 0-based. Example: progression index 1 and level index 2 give the
		// localized prefix followed by 2-3.
		levelText.SetText($"{levelLocalizedString} {levelProgressionIndex + 1}-{levelIndex + 1}");
		levelTitleText.SetText(StringUtils.CapitalizeFirst(WordMatchUtil.ParseMixedText(_level.title.ToString()).ToString()) ?? "");
		levelDescriptionText.SetText($"{_level.description}");
		highScoreValueText.SetText($"{_level.CurrentBestSaleReached}");
		questStar.State = (_level.CurrentBestSideQuestCompleted ? 1 : 0);
		// Progress is set to 0 first and given the level's best only after Goals and MaxGoal
		// change, so the final value is applied against the new goals.
		scorebar.Progress = 0f;
		scorebar.Goals = _level.Goals;
		scorebar.MaxGoal = _level.MaxGoal;
		scorebar.Progress = _level.CurrentBestProgress;
		if (!_level.IsCurrentBestWinning())
		{
			// When the best is not winning, the notepad collapses to zero size. When it is winning
			// but Steam is not initialized, neither branch runs and both keep their earlier state.
			notepadTransform.sizeDelta = new Vector2(0f, 0f);
			leaderboardGameObject.gameObject.SetActive(value: false);
		}
		else if (global::SteamManager.Initialized)
		{
			leaderboardGameObject.gameObject.SetActive(value: true);
			leaderboardGameObject.ShowLeaderboard(delegate
			{
				// After the leaderboard is shown, the notepad grows to 856 wide over 0.5 seconds,
				// and the tween is tied to the notepad's object.
				notepadTransform.DOSizeDelta(new Vector2(856f, 0f), 0.5f).SetLink(notepadTransform.gameObject);
			}, refresh: true);
		}
	}

	private void LoadLevel()
	{
		// The menu state is written before PlayLevel runs.
		GlobalBlackboard.Find("global").SetVariableValue("menuState", UIMenuState.LevelSelectDetail);
		global::SingletonSO<GlobalRef>.I.PlayLevel(_level);
	}
}
