/*
 * Shows the end-of-level result panel and waits for the player to continue. ShowResult fills a
 * score bar and stats from the GlobalRef singleton, picks a success or failure layout by whether
 * any star was obtained, then awaits the continue button. Retry and main menu, wired once in
 * SingletonAwakened, cancel that wait through the shared cts before changing scene. The panel is
 * hidden however the wait ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Core.LevelManagement;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using I2.Loc;
using UnityAtoms.BaseAtoms;
using UnityEngine;

public class ResultUI : SingletonSceneMB<ResultUI>
{
    [SerializeReference]
    private CanvasGroup canvasGroup;

    [Header("Results")]
    [SerializeField]
    private TMPro.TextMeshProUGUI headerText;

    [SerializeField]
    private TMPro.TextMeshProUGUI statsText;

    [SerializeField]
    private RectTransform notepadTransform;

    [SerializeField]
    private LeaderboardManager leaderboardGameObject;

    [Header("Challenges")]
    [SerializeField]
    private GameObject challengesGameObject;

    [SerializeField]
    private List<SpriteState> challengesStarsIcon;

    [Header("Score Bar")]
    [SerializeField]
    private ScorebarUI scorebar;

    [Header("Component Ref")]
    [SerializeField]
    private TextWithWordObject continueButton;

    [SerializeField]
    private TextWithWordObject retryButton;

    [SerializeField]
    private TextWithWordObject mainMenuButton;

    [SerializeField]
    private SpriteState logo;

    public LocalizedString successTitle;
    public LocalizedString failureTitle;

    public LocalizedString salesGainedString;
    public LocalizedString customerServedString;
    public LocalizedString completionTimeString;
    public LocalizedString wpmString;
    public LocalizedString accuracyString;

    private IntVariable salesGained => SingletonSO<GlobalRef>.I.totalSales;
    private IntVariable customerServed => SingletonSO<GlobalRef>.I.totalCustomerServed;
    private FloatVariable accuracy => SingletonSO<GlobalRef>.I.accuracy;
    private FloatVariable completionTime => SingletonSO<GlobalRef>.I.timeElapsedNormal;
    private FloatVariable wpm => SingletonSO<GlobalRef>.I.wpm;
    
    protected override void SingletonAwakened()
    {
        canvasGroup.gameObject.SetActive(false);
        retryButton.OnTriggered.AddListener(_ =>
        {
            // cts is null until ShowResult has run once, hence the null-conditional cancel.
            cts?.Cancel();
            SingletonSO<GlobalRef>.I.RetryLevel();
        });
        mainMenuButton.OnTriggered.AddListener(_ =>
        {
            cts?.Cancel();
            SingletonSO<GlobalRef>.I.GoToScene_LevelSelection();
        });
    }

    /// <summary>
    /// A new one is created on each ShowResult call; cancelling it ends the pending continue wait.
    /// </summary>
    private CancellationTokenSource cts;

    public async UniTask ShowResult()
    {
        canvasGroup.gameObject.SetActive(true);
        var progression = SingletonSO<GlobalRef>.I.CurrentProgression;
        var level = SingletonSO<GlobalRef>.I.CurrentLevel;

        scorebar.Progress = 0;
        scorebar.Goals = level.Goals;
        scorebar.MaxGoal = level.MaxGoal;
        scorebar.Progress = level.TempProgress;

        // The star count comes from RestaurantManager's current level, not from the GlobalRef
        // level used for the score bar. Any count above zero is treated as success.
        var stars = SingletonMB<RestaurantManager>.I.currentLevel.TempStarObtained;

        if (stars > 0)
        {
            // Show Success state
            headerText.SetText(successTitle);
            // The <pos=80%> rich-text tag starts each value at 80% of the line width, which lines
            // the numbers up in a column. Accuracy is clamped to 0–1 before P1 formatting, so
            // 0.934 shows as 93.4 percent and anything above 1 shows as 100.0.
            statsText.SetText(string.Join("\n",
                $"{salesGainedString} <pos=80%>{salesGained.Value}",
                $"{customerServedString} <pos=80%>{customerServed.Value}",
                $"{completionTimeString} <pos=80%>{completionTime.Value:F1}",
                $"{wpmString} <pos=80%>{wpm.Value:F1}",
                $"{accuracyString} <pos=80%>{Mathf.Clamp01(accuracy.Value):P1}"
            ));

            logo.SetLast();
            continueButton.gameObject.SetActive(true);

            // Only the first challenge star icon is driven here.
            if (level.TempSideQuestCompleted)
            {
                challengesStarsIcon[0].SetLast();
            }
            else
            {
                challengesStarsIcon[0].SetFirst();
            }

            // The leaderboard appears only when Steam is initialized; once it has shown, the
            // notepad widens to 856 over half a second.
            if (SteamManager.Initialized)
            {
                leaderboardGameObject.gameObject.SetActive(true);
                leaderboardGameObject.ShowLeaderboard(() =>
                {
                    notepadTransform
                        .DOSizeDelta(new Vector2(856, 0), 0.5f)
                        .SetLink(notepadTransform.gameObject);
                });
            }

            SingletonSO<AudioManager2>.I.StopBGM();
            // Counts above 3 fall back to the three-star sound.
            var sfxMessageName = stars switch
            {
                1 => "Gameplay/Win1Star",
                2 => "Gameplay/Win2Star",
                3 => "Gameplay/Win3Star",
                _ => "Gameplay/Win3Star"
            };

            SingletonSO<AudioManager2>.I.PlaySFX(sfxMessageName);
        }
        else
        {
            // Show Failure state
            headerText.SetText(failureTitle);
            statsText.SetText(string.Join("\n",
                $"{salesGainedString} <pos=80%>{salesGained.Value}",
                $"{customerServedString} <pos=80%>{customerServed.Value}"
            ));

            logo.SetFirst();
            continueButton.gameObject.SetActive(false);
            challengesStarsIcon[0].SetFirst();
            // The notepad collapses to zero size and the leaderboard is hidden, undoing any
            // earlier success layout.
            notepadTransform.sizeDelta = new Vector2(0, 0);
            leaderboardGameObject.gameObject.SetActive(false);
            // On failure, pausing is disabled and a forced pause is switched on.
            SingletonSO<GlobalRef>.I.SetCanPause(false);
            SingletonSO<GlobalRef>.I.ToggleForcePause(true);
            SingletonSO<AudioManager2>.I.StopBGM();
            SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.Lose);
        }

        try
        {
            cts = new CancellationTokenSource();
            // The wait ends when the continue button triggers, the object is destroyed or cts is
            // cancelled. Cancellation reaches the caller as an OperationCanceledException, and
            // finally hides the panel in every case.
            await continueButton.OnTriggered.ToUniTask(AsyncUtil.Combine(this.GetCancellationTokenOnDestroy(), cts.Token));
        }
        finally
        {
            canvasGroup.gameObject.SetActive(false);
        }
    }
}
