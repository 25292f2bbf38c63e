/*
 * Runs one level from start to finish: PlayLevel picks the RestaurantManager's debug entry point
 * or else PlayAll, which runs the upgrade (skipped for the first level), intro story, gameplay,
 * result recording and saving, the result screen and the outro (only when winning), then loads the
 * next level. Setting State calls StateChangedHandler, which sets HUD, pause and music for
 * gameplay, cutscene or upgrade. Intro and outro switch to Cutscene themselves; gameplay and
 * upgrade go to the restaurant's default updater once the level's scene is loaded.
 */
using System;
using Core;
using Core.LevelManagement;
using Cysharp.Threading.Tasks;
using HighlightPlus;
using RS;
using RS.Util;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UIElements;
using XNode;
using Debug = UnityEngine.Debug;

public class GlobalRestaurantManager : SingletonMB<GlobalRestaurantManager>
{
    public enum GameState
    {
        Gameplay,
        Cutscene,
        Upgrade
    }

    /// <summary>
    /// Assigning through State always reapplies the handler, even for the same value; writing this
    /// field directly doesn't.
    /// </summary>
    [SerializeField] private GameState _state;

    public GameState State
    {
        get => _state;
        set
        {
            _state = value;
            StateChangedHandler();
        }
    }

    protected override void SingletonAwakened()
    {
        base.SingletonAwakened();
    }

    protected override void SingletonDestroyed()
    {
        base.SingletonDestroyed();
    }

    /// <summary>
    /// Each task is forgotten, and its token cancels when this object is destroyed; debug modes
    /// other than these four fall through to PlayAll.
    /// </summary>
    public void PlayLevel()
    {
        var rm = RestaurantManager.I;
        if (rm.debugMode == RestaurantManager.DebugMode.Intro)
        {
            PlayIntro(this.GetCancellationTokenOnDestroy()).Forget();
            return;
        }
        if (rm.debugMode == RestaurantManager.DebugMode.Outro)
        {
            PlayOutro(this.GetCancellationTokenOnDestroy()).Forget();
            return;
        }

        if (rm.debugMode == RestaurantManager.DebugMode.Gameplay)
        {
            PlayGameplay(this.GetCancellationTokenOnDestroy()).Forget();
            return;
        }
        if (rm.debugMode == RestaurantManager.DebugMode.Upgrade)
        {
            PlayUpgrade(this.GetCancellationTokenOnDestroy()).Forget();
            return;
        }
        
        PlayAll(this.GetCancellationTokenOnDestroy()).Forget();
    }

    /// <summary>
    /// Skips any story still running, and unlocks the content key built from the story asset name
    /// plus "/Intro" before playing, so it stays unlocked even if playback is cancelled; the
    /// finally block stops ambiences and music however the story ends.
    /// </summary>
    public async UniTask PlayIntro(System.Threading.CancellationToken ct = default)
    {
        State = GameState.Cutscene;
        
        SingletonSO<AudioManager2>.I.StopBGM();
        
        SingletonMB<StoryManager>.I.Skip();
        
        SingletonSO<SavingManager>.I.saveData.UnlockContent($"s:{GlobalRef.I.CurrentLevel.storyInk.name}/Intro");
        try
        {
            await SingletonMB<StoryManager>.I.PlayStory(SingletonSO<GlobalRef>.I.CurrentLevel.storyInk, "Intro", ct);
        }
        finally
        {
            SingletonSO<AudioManager2>.I.StopAllAmbiences();
            SingletonSO<AudioManager2>.I.StopBGM();
        }
    }

    public async UniTask PlayOutro(System.Threading.CancellationToken ct = default)
    {
        State = GameState.Cutscene;
        
        SingletonSO<AudioManager2>.I.StopBGM();
        
        SingletonMB<StoryManager>.I.Skip();
        
        // Same as the intro, with the "/Outro" key and knot.
        SingletonSO<SavingManager>.I.saveData.UnlockContent($"s:{GlobalRef.I.CurrentLevel.storyInk.name}/Outro");
        try
        {
            await SingletonMB<StoryManager>.I.PlayStory(SingletonSO<GlobalRef>.I.CurrentLevel.storyInk, "Outro", ct);
        }
        finally
        {
            SingletonSO<AudioManager2>.I.StopAllAmbiences();
            SingletonSO<AudioManager2>.I.StopBGM();
        }
    }

    /// <summary>
    /// Compares scenes by name; with no level type it returns without loading anything.
    /// </summary>
    public async UniTask EnsureCorrectScene()
    {
        LevelType levelType = SingletonSO<GlobalRef>.I.CurrentLevelType;
        if (levelType == null) return;

        if (SceneManager.GetActiveScene().name != levelType.scene.Name)
        {
            await SingletonSO<GlobalRef>.I.GoToScene_Cutscene(sceneName: levelType.scene.Name);
        }
    }

    public async UniTask PlayGameplay(System.Threading.CancellationToken ct = default)
    {
        await EnsureCorrectScene();

        var defaultUpdater = RestaurantManager.I.defaultUpdater;
        // Without a default updater the task completes at once.
        if (defaultUpdater == null) return;

        await defaultUpdater.PlayGameplay(this.GetCancellationTokenOnDestroy());
    }

    public async UniTask PlayUpgrade(System.Threading.CancellationToken ct = default)
    {
        await EnsureCorrectScene();

        var defaultUpdater = RestaurantManager.I.defaultUpdater;
        if (defaultUpdater == null) return;

        await defaultUpdater.PlayUpgrade(this.GetCancellationTokenOnDestroy());
    }

    public async UniTask ShowResult()
    {
        var defaultUpdater = RestaurantManager.I.defaultUpdater;
        if (defaultUpdater == null) return;

        await defaultUpdater.ShowResult();
    }

    /// <summary>
    /// Each stage's cancellation is swallowed by SuppressCancellationThrow, and the following
    /// ThrowIfCancellationRequested rethrows it so that a cancelled stage ends the whole sequence.
    /// The result screen shows once, before or after the outro depending on showResultBeforeOutro;
    /// e.g. with it false and a losing level the order is gameplay, result screen, next level.
    /// </summary>
    public async UniTask PlayAll(System.Threading.CancellationToken ct = default)
    {
        var currentLevel = SingletonSO<GlobalRef>.I.CurrentLevel;
        if (currentLevel == null) return;

        if (!currentLevel.IsFirstLevel())
        {
            await PlayUpgrade(ct).SuppressCancellationThrow();
            await ScreenFXManager.I.FadeOut();
            ct.ThrowIfCancellationRequested();
        }

        await PlayIntro(ct).SuppressCancellationThrow();

        await ScreenFXManager.I.FadeOut();

        ct.ThrowIfCancellationRequested();
        await PlayGameplay(ct).SuppressCancellationThrow();

        ct.ThrowIfCancellationRequested();
        // Pausing is turned off and the result is saved and announced before any result screen or
        // outro plays.
        GlobalRef.I.SetCanPause(false);
        currentLevel.UpdateTempResult();
        AnalyticsManager.I.LevelCompletedCustomEvent();
        SavingManager.I.Save();
        EventBus<LevelEndedEvent>.Raise(new LevelEndedEvent());
        
        if(SingletonSO<GlobalRef>.I.CurrentLevel.showResultBeforeOutro)
        {
            await ShowResult();
        }
        
        if (currentLevel.IsTempWinning())
        {
            await ScreenFXManager.I.FadeOut();
            ct.ThrowIfCancellationRequested();

            await PlayOutro(ct).SuppressCancellationThrow();
            ct.ThrowIfCancellationRequested();
        }

        if (!SingletonSO<GlobalRef>.I.CurrentLevel.showResultBeforeOutro)
        {
            await ShowResult();
        }

        SingletonSO<GlobalRef>.I.GoToScene_Gameplay_Next();
    }

    // --- State Methods ---

    public void StateChangedHandler()
    {
        // Each state sets the HUD, cutscene flag, forced pause and music; only Gameplay also
        // closes the pause menu and clears isPaused.
        switch (State)
        {
            case GameState.Gameplay:
                HUD.I.gameObject.SetActive(true);
                RestaurantManager.I.CutsceneHUD.SetActive(false);
                SingletonSO<GlobalRef>.I.isCutscene.Value = false;
                SingletonSO<GlobalRef>.I.ToggleForcePause(false);
                SingletonSO<GlobalRef>.I.TogglePauseMenu(false, true);
                SingletonSO<GlobalRef>.I.isPaused.Value = false;
                
                UpgradeUI.I.gameObject.SetActive(false);
                
                SingletonSO<AudioManager2>.I.StopAllAmbiences();
                SingletonSO<AudioManager2>.I.PlayBGM(SingletonSO<GlobalRef>.I.CurrentLevelType.bgm);
                break;
            case GameState.Cutscene:
                HUD.I.gameObject.SetActive(false);
                RestaurantManager.I.CutsceneHUD.SetActive(true);
                SingletonSO<GlobalRef>.I.isCutscene.Value = true;
                SingletonSO<GlobalRef>.I.ToggleForcePause(false);
                
                UpgradeUI.I.gameObject.SetActive(false);
                
                // Cutscene leaves the BGM as it is; PlayIntro and PlayOutro stop it themselves.
                SingletonSO<AudioManager2>.I.StopAllAmbiences();
                break;
            case GameState.Upgrade:
                HUD.I.gameObject.SetActive(true);
                RestaurantManager.I.CutsceneHUD.SetActive(false);
                SingletonSO<GlobalRef>.I.isCutscene.Value = false;
                SingletonSO<GlobalRef>.I.ToggleForcePause(false);
                
                UpgradeUI.I.gameObject.SetActive(true);
                
                SingletonSO<AudioManager2>.I.StopAllAmbiences();
                SingletonSO<AudioManager2>.I.PlayBGM(SoundEvent.BGM.UI.Upgrade);
                break;
        }
    }
}
