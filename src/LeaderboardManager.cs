/*
 * Shows the Steam leaderboards for the current level, or hides itself if Steam isn't initialized.
 * It writes a level heading and a language/difficulty line. It loads each `LeaderboardUI` in turn
 * while the canvas is transparent, then fades the canvas in.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;

public class LeaderboardManager : MonoBehaviour
{
    [SerializeField]
    private LeaderboardUI[] leaderboardUIs;
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private TMP_Text levelText;
    [SerializeField]
    private TMP_Text levelDetailText;
    public LocalizedString levelString;

    public async void ShowLeaderboard(Action onStart, bool refresh = false)
    {
        if (!SteamManager.Initialized)
        {
            gameObject.SetActive(false);
            return;
        }

        var progressionIndex = SingletonSO<GlobalRef>.I.CurrentProgression.GetIndex();
        var levelIndex = SingletonSO<GlobalRef>.I.CurrentLevel.GetIndex();

        var currentLanguage = SingletonSO<GlobalRef>.I.currentLanguage.localizedName;
        var currentDifficulty = SingletonSO<GameBalance>.I.difficulty.Value.ToLocalizedString();

        // Indices are zero-based, so progression 0 and level 2 display as 1-3.
        levelText.SetText($"{levelString} {progressionIndex + 1}-{levelIndex + 1}", true);
        levelDetailText.SetText($"{currentLanguage} | {currentDifficulty}", true);

        // Kept invisible until every board has loaded.
        canvasGroup.alpha = 0f;
        foreach (var leaderboardUI in leaderboardUIs)
        {
            // Boards load one after another and are cancelled when this object is destroyed.
            await leaderboardUI.ShowLeaderboard(this.GetCancellationTokenOnDestroy(), refresh);
        }

        // `onStart` runs as the fade begins; `SetLink` ties the tween's lifetime to this
        // GameObject.
        canvasGroup.DOFade(1f, 0.8f).OnStart(() => onStart?.Invoke()).SetLink(gameObject);
    }
}
