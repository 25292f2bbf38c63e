/*
 * Runs one restaurant level: Setup resets the shared GlobalRef counters and shift length,
 * PlayGameplay prepares the scene and then waits, and Update advances the shift clock every frame
 * until it reaches the shift duration. At that point CloseRestaurant (or ForceCloseRestaurant when
 * called from outside) raises ShiftEndedEvent and sets the flag that lets PlayGameplay continue
 * into its cleanup. All timing and counters live in GlobalRef and other singletons, so UI and
 * other systems read the same values this class writes. PlayUpgrade and ShowResult are separate
 * phases that set the game state and await their UI. Dispose unregisters the pause handler that
 * PlayGameplay registers.
 */
using System;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using NodeCanvas.BehaviourTrees;
using RS.Util;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

/// <summary>
/// Base for per-level drivers: Update is called per frame, isPlaying defaults to true and Dispose
/// does nothing unless overridden.
/// </summary>
public abstract class RestaurantUpdater : IDisposable
{
    public abstract void Update();
    public abstract void Setup();
    public abstract float GetTimeScale();

    public virtual bool isPlaying { get => true; }

    public virtual void Dispose()
    {
    }
}

public class DefaultUpdater : RestaurantUpdater
{
    private readonly UnityEvent _onShiftEnd = new();

    /// <summary>
    /// _timerRunning gates Update and isPlaying, _waitForEndShift makes the time-based close start
    /// only once, and _shiftReallyEnd releases the wait in PlayGameplay.
    /// </summary>
    private bool _timerRunning;
    private bool _waitForEndShift;
    private bool _shiftReallyEnd;

    /// <summary>
    /// Global rat-kill count captured at Setup, used as the baseline when counting kills for this
    /// level.
    /// </summary>
    private int _ratKilled;
    private int _ratSpawned;

    private NodeCanvas.BehaviourTrees.BehaviourTreeOwner _behaviourTreeOwner;

    /// <summary>
    /// These wrap GlobalRef values, so writing them here updates what every other reader of
    /// GlobalRef sees.
    /// </summary>
    private float shiftDuration
    {
        get => SingletonSO<GlobalRef>.I.shiftDuration.Value;
        set => SingletonSO<GlobalRef>.I.shiftDuration.Value = value;
    }

    private float timeElapsed
    {
        get => SingletonSO<GlobalRef>.I.timeElapsed.Value;
        set => SingletonSO<GlobalRef>.I.timeElapsed.Value = value;
    }

    private float timeElapsedNormal
    {
        get => SingletonSO<GlobalRef>.I.timeElapsedNormal.Value;
        set => SingletonSO<GlobalRef>.I.timeElapsedNormal.Value = value;
    }

    private Core.LevelManagement.Level currentLevel => SingletonSO<GlobalRef>.I.CurrentLevel;

    public override bool isPlaying => _timerRunning;

    SideQuest _sideQuest => currentLevel.sideQuest;

    public override void Update()
    {
        // While paused or after the timer stops, neither clock advances and waves do not tick.
        if (!_timerRunning || SingletonSO<GlobalRef>.I.isPaused.Value) return;

        // A duration of zero or less never closes the shift by time; _waitForEndShift stops
        // CloseRestaurant from being started again on later frames.
        if (_waitForEndShift == false && timeElapsed >= shiftDuration && shiftDuration > 0)
        {
            CloseRestaurant();
        }

        // With no customer group present the shift clock runs four times faster: with deltaTime
        // 0.02 and a manager time scale of 1, timeElapsed grows by 0.08 while timeElapsedNormal
        // grows by 0.02.
        int timescale = SingletonMB<RestaurantManager>.I.HasCustomerGroup ? 1 : 4;
        timeElapsed += Time.deltaTime * SingletonMB<RestaurantManager>.I.GetTimeScale() * timescale;
        timeElapsedNormal += Time.deltaTime;
        currentLevel.TickWave(timeElapsed);
    }

    /// <summary>
    /// Resets totals and both clocks, takes the rat-kill baseline and reads the shift length from
    /// the level's end time before starting the level.
    /// </summary>
    public override void Setup()
    {
        currentLevel.SetupWave();
        _ratKilled = SingletonSO<GlobalRef>.I.ratKilled.Value;
        _ratSpawned = 0;

        EventBus<LevelChangedEvent>.Raise(new());
        SingletonSO<GlobalRef>.I.SetCanPause(true);
        SingletonSO<GlobalRef>.I.TogglePauseMenu(false);
        SingletonSO<GlobalRef>.I.ToggleForcePause(false);

        SingletonSO<GlobalRef>.I.totalSales.Value = 0;
        SingletonSO<GlobalRef>.I.totalCustomerServed.Value = 0;

        timeElapsed = 0;
        timeElapsedNormal = 0;
        shiftDuration = currentLevel.GetEndTime();

        SetupUnlockableContent();
        SingletonMB<GlobalRestaurantManager>.I.PlayLevel();
    }

    /// <summary>
    /// Marks each possible dish, its group and each customer type from the waves as unlocked in the
    /// save data.
    /// </summary>
    private void SetupUnlockableContent()
    {
        foreach (var dish in currentLevel.GetAllPossibleDish())
        {
            SingletonSO<SavingManager>.I.saveData.UnlockContent(dish);
            SingletonSO<SavingManager>.I.saveData.UnlockContent(dish.group);
        }

        foreach (var customerType in currentLevel.GetAllPossibleCustomersFromWave())
            SingletonSO<SavingManager>.I.saveData.UnlockContent(customerType);
    }

    /// <summary>
    /// Destroys the behaviour-tree object if one exists and removes the pause listener so a
    /// disposed updater no longer reacts to pause changes.
    /// </summary>
    public override void Dispose()
    {
        if (_behaviourTreeOwner) UnityEngine.Object.Destroy(_behaviourTreeOwner.gameObject);
        SingletonSO<GlobalRef>.I.isPaused.Changed.Unregister(OnIsPausedChanged);
        base.Dispose();
    }

    /// <summary>
    /// Time scale comes from GameBalance difficulty with a base of 1 and the configured
    /// timescaleSpan.
    /// </summary>
    public override float GetTimeScale()
    {
        return SingletonSO<GameBalance>.I.GetDifficulty(1f, SingletonSO<GameBalance>.I.timescaleSpan);
    }

    #region SideQuest related

    private void OnIsPausedChanged(bool isPaused)
    {
        if (isPaused) PauseSideQuest();
        else ResumeSideQuest();
    }

    /// <summary>
    /// The UI receives the side quest even when it is null, before the early return, so a level
    /// without a side quest still updates the UI.
    /// </summary>
    private void SetupSideQuest()
    {
        SingletonMB<SideQuestManager>.I.ResetSideQuestEffect();
        SingletonMB<SideQuestUI>.I.sideQuest = _sideQuest;

        if (!_sideQuest) return;
        var behaviourTree = _sideQuest.customScript;
        if (!behaviourTree) return; //Custom script is optional
        // The owner object is created for the side quest and destroyed at its teardown.
        if (_behaviourTreeOwner == null)
            _behaviourTreeOwner = new GameObject("CustomScript").AddComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>();
        _behaviourTreeOwner.StartBehaviour(behaviourTree);
        // Set after starting so the tree is not repeated when it finishes.
        _behaviourTreeOwner.repeat = false;
    }

    private void PauseSideQuest()
    {
        if (_behaviourTreeOwner != null && _behaviourTreeOwner.isRunning)
            _behaviourTreeOwner.PauseBehaviour();
    }

    private void ResumeSideQuest()
    {
        if (_behaviourTreeOwner != null && _behaviourTreeOwner.isRunning)
            _behaviourTreeOwner.StartBehaviour();
    }

    /// <summary>
    /// Nulling the field makes the next SetupSideQuest create a fresh owner object.
    /// </summary>
    private void TeardownSideQuest()
    {
        if (_behaviourTreeOwner != null)
        {
            _behaviourTreeOwner.StopBehaviour(true);
            UnityEngine.Object.Destroy(_behaviourTreeOwner.gameObject);
            _behaviourTreeOwner = null;
        }
    }

    #endregion

    #region Cutscene & Dialog

    /// <summary>
    /// Advances the story only while the game is in the Cutscene state; otherwise the call does
    /// nothing.
    /// </summary>
    public void ContinueCustscene()
    {
        if (SingletonMB<GlobalRestaurantManager>.I.State == GlobalRestaurantManager.GameState.Cutscene)
            SingletonMB<StoryManager>.I.Next();
    }

    public void SkipCutscene()
    {
        SingletonMB<StoryManager>.I.Skip();
    }

    #endregion

    #region Play Upgrade Related Task

    /// <summary>
    /// Applies upgrade effects, announces the upgrade scene, then waits for the upgrade UI to
    /// finish (or ct to cancel) before stopping ambience and music.
    /// </summary>
    public async UniTask PlayUpgrade(CancellationToken ct = default)
    {
        SingletonMB<GlobalRestaurantManager>.I.State = GlobalRestaurantManager.GameState.Upgrade;
        SingletonSO<GlobalRef>.I.UpgradeData.ApplyEffect();
        EventBus<UpgradeSceneEvent>.Raise(new(){ UpgradeUI = SingletonMB<UpgradeUI>.I });
        await SingletonMB<UpgradeUI>.I.OnFinishUpgrade.ToUniTask(ct);
        SingletonSO<AudioManager2>.I.StopAllAmbiences();
        SingletonSO<AudioManager2>.I.StopBGM();
    }

    #endregion

    #region Play Gameplay Related Task

    public async UniTask PlayGameplay(CancellationToken ct = default)
    {
        SingletonMB<GlobalRestaurantManager>.I.State = GlobalRestaurantManager.GameState.Gameplay;

        // Unregistering first keeps a single handler registered when PlayGameplay runs more than
        // once.
        SingletonSO<GlobalRef>.I.isPaused.Changed.Unregister(OnIsPausedChanged);
        SingletonSO<GlobalRef>.I.isPaused.Changed.Register(OnIsPausedChanged);

        currentLevel.SetupWave();

        SingletonMB<HUD>.I.scorebarUI.Goals = currentLevel.Goals;
        SingletonMB<HUD>.I.scorebarUI.MaxGoal = currentLevel.MaxGoal;

        SingletonMB<Core.Words.WordTracker>.I.EnableAccuracyTracking = true;
        SingletonMB<Core.Words.WordTracker>.I.ResetTrackStat();
        SingletonSO<GlobalRef>.I.UpgradeData.ApplyEffect();

        // FindObjectsOfType returns only active objects, so every active Actor is hidden before
        // the chef is placed.
        foreach (var actor in GameObject.FindObjectsOfType<Actor>())
            actor.gameObject.SetActive(false);

        SingletonMB<Chef>.I.SetChef(
            currentLevel.chef ?? SingletonSO<GlobalRef>.I.defaultChef
        );

        SingletonMB<Chef>.I.SetToWorld(SingletonMB<RestaurantManager>.I.chefLocation.transform);
        await SingletonMB<StoryManager>.I.PlayStory(currentLevel.storyInk, "Setup", ct);

        Command.StageCommand.SetCameraPos(SingletonMB<RestaurantManager>.I.mainVirtualCamera);

        SingletonSO<GlobalRef>.I.SetCanPause(true);
        SetupSideQuest();

        // The clocks are reset again after the setup story, so story time does not count toward
        // the shift.
        SingletonSO<GlobalRef>.I.timeElapsed.Value = 0;
        SingletonSO<GlobalRef>.I.timeElapsedNormal.Value = 0;

        EventBus<LevelStartedEvent>.Raise(new LevelStartedEvent());
        SingletonMB<RestaurantEvents>.I.LevelStarted(currentLevel);

        // Update starts advancing the clock from here, even during the fade-in.
        _timerRunning = true;
        _waitForEndShift = false;
        _shiftReallyEnd = false;

        SingletonMB<HUD>.I.scorebarUI.RefreshUI();
        await SingletonMB<ScreenFXManager>.I.FadeIn();
        ct.ThrowIfCancellationRequested();
        // This wait takes no token; only CloseRestaurant or ForceCloseRestaurant setting
        // _shiftReallyEnd ends it.
        await UniTask.WaitUntil(() => _shiftReallyEnd);
        EventBus<SideQuestEndEvent>.Raise(new());
        await UniTask.Yield();

        // After the shift: force pause, close the pause menu, cancel chef work, drop held items
        // and clear pickers before the side quest is torn down.
        SingletonSO<GlobalRef>.I.ToggleForcePause(true);
        MB_Scripts.UI.PauseMenuUI.EI?.Close();
        Chef.EI.CancelAllTasks();
        CookingManager.EI?.DropEverything();
        Chef.EI.recipeVisualizer.Hide();
        Chef.EI.SetChef(null);
        foreach (var itemPicker in GameObject.FindObjectsOfType<Core.Dish.ItemPicker>())
            itemPicker.ClearItem();

        SingletonMB<Core.Words.WordTracker>.I.EnableAccuracyTracking = false;
        TeardownSideQuest();
    }

    #endregion

    #region Show Result Related Task

    /// <summary>
    /// Force pause is held for as long as the result UI is shown, then released.
    /// </summary>
    public async UniTask ShowResult()
    {
        SingletonMB<GlobalRestaurantManager>.I.State = GlobalRestaurantManager.GameState.Gameplay;
        SingletonSO<GlobalRef>.I.ToggleForcePause(true);
        await SingletonMB<ResultUI>.I.ShowResult();
        SingletonSO<GlobalRef>.I.ToggleForcePause(false);
    }

    #endregion

    /// <summary>
    /// Started once from Update; waits until no customers remain and no story plays, then stops the
    /// timer and waits for every rat to leave. Both waits end if RestaurantManager is destroyed.
    /// </summary>
    private async void CloseRestaurant()
    {
        _waitForEndShift = true;
        SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.RestaurantClosed);
        EventBus<RestaurantClosedEvent>.Raise(new());

        await UniTask.WaitUntil(() =>
        {
            bool noCustomerGroup = !SingletonMB<RestaurantManager>.I.HasCustomerGroup;
            bool noStoryPlaying = !SingletonMB<StoryManager>.I.isPlayingStory;
            return noCustomerGroup && noStoryPlaying;
        }, PlayerLoopTiming.LastUpdate, SingletonMB<RestaurantManager>.I.GetCancellationTokenOnDestroy());

        _timerRunning = false;
        // * wait until rat go out
        await UniTask.WaitUntil(() => UnityEngine.Object.FindObjectOfType<Rat>() == null,
            PlayerLoopTiming.LastUpdate, SingletonMB<RestaurantManager>.I.GetCancellationTokenOnDestroy());
        // * find how many rat killed during the level
        int ratKilled = SingletonSO<GlobalRef>.I.ratKilled.Value - _ratKilled - SingletonMB<RestaurantManager>.I.RatSpawnedCount;

        EventBus<ShiftEndedEvent>.Raise(new() { Level = currentLevel, RatKilled = ratKilled });

        _shiftReallyEnd = true;
    }

    /// <summary>
    /// Immediate close: destroys customer groups and rats instead of waiting for them, plays no
    /// sound and raises no RestaurantClosedEvent, then reports the shift end the same way.
    /// </summary>
    public void ForceCloseRestaurant()
    {
        _waitForEndShift = true;
        foreach (var customerGroup in SingletonMB<RestaurantManager>.I.CustomerGroups)
        {
            GameObject.Destroy(customerGroup.gameObject);
        }

        foreach (var rat in GameObject.FindObjectsOfType<Rat>())
        {
            GameObject.Destroy(rat.gameObject);
        }

        _timerRunning = false;
        // * find how many rat killed during the level
        int ratKilled = SingletonSO<GlobalRef>.I.ratKilled.Value - _ratKilled - SingletonMB<RestaurantManager>.I.RatSpawnedCount;

        EventBus<ShiftEndedEvent>.Raise(new() { Level = currentLevel, RatKilled = ratKilled });

        _shiftReallyEnd = true;
    }
}
