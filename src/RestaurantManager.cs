using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Core.LevelManagement;
using Core.Words.Generator;
using RS.Util;
using UnityEngine;

/// <summary>
/// Runs a restaurant scene. At start it takes the level (GlobalRef's when getLevelFromGlobal is
/// set, otherwise its own, which then becomes GlobalRef's), builds the level's updater, sets it up
/// unless the scene was only loaded for a cutscene, updates it every frame and disposes of it with
/// the scene. It keeps the customer groups and the rats it spawned.
/// </summary>
public class RestaurantManager : SingletonSceneMB<RestaurantManager>
{
    /// <summary>
    /// All plays the whole level flow; each other mode plays only its part.
    /// </summary>
    public enum DebugMode
    {
        All,
        Intro,
        Outro,
        Gameplay,
        Upgrade
    }

    public DebugMode debugMode;
    public Level currentLevel;
    public bool getLevelFromGlobal;
    public bool cutsceneOnly;

    public GameObject CutsceneHUD;
    public Door door;
    public Transform chefLocation;
    public CinemachineVirtualCamera mainVirtualCamera;

    public Dictionary<string, ITextGenerator> generators = new();
    [SerializeReference] public ITextGenerator defaultGenerator;

    RestaurantUpdater _updater;
    readonly List<CustomerGroup> _customerGroups = new();
    readonly List<Rat> _rats = new();
    EventBinding<CutsceneContinueEvent> _continueBinding;
    EventBinding<CutsceneSkipEvent> _skipBinding;

    public DefaultUpdater defaultUpdater => _updater as DefaultUpdater;
    public List<CustomerGroup> CustomerGroups => _customerGroups;
    public int CustomerGroupCount => _customerGroups.Count;
    public bool HasCustomerGroup => _customerGroups.Count > 0;

    /// <summary>
    /// Rats spawned here that are still in the restaurant.
    /// </summary>
    public int RatSpawnedCount => _rats.Count(rat => rat);

    protected override void SingletonAwakened()
    {
        base.SingletonAwakened();
        CustomerGroup.OnCustomerSpawned += OnCustomerSpawned;
        CustomerGroup.OnCustomerDespawned += OnCustomerDespawned;
        // CutsceneHUD's continue key and skip word reach the story through the level's updater.
        _continueBinding = new(() => defaultUpdater?.ContinueCustscene());
        _skipBinding = new(() => defaultUpdater?.SkipCutscene());
        EventBus<CutsceneContinueEvent>.Register(_continueBinding);
        EventBus<CutsceneSkipEvent>.Register(_skipBinding);
    }

    protected override void SingletonStarted()
    {
        base.SingletonStarted();
        var globalRef = SingletonSO<GlobalRef>.I;
        if (getLevelFromGlobal)
        {
            currentLevel = globalRef.CurrentLevel;
        }
        else
        {
            globalRef.CurrentLevel = currentLevel;
            globalRef.SetLevelProgressionFromCurrentLevel();
        }

        globalRef.isEndless.Value = currentLevel.isEndless;
        _updater = currentLevel.isEndless ? new EndlessUpdater() : new DefaultUpdater();
        if (!cutsceneOnly)
            _updater.Setup();
    }

    private void Update()
    {
        _updater.Update();
    }

    protected override void SingletonDestroyed()
    {
        base.SingletonDestroyed();
        _updater?.Dispose();
        CustomerGroup.OnCustomerSpawned -= OnCustomerSpawned;
        CustomerGroup.OnCustomerDespawned -= OnCustomerDespawned;
        EventBus<CutsceneContinueEvent>.Deregister(_continueBinding);
        EventBus<CutsceneSkipEvent>.Deregister(_skipBinding);
    }

    public float GetTimeScale()
    {
        return _updater.GetTimeScale();
    }

    /// <summary>
    /// False until a level is set.
    /// </summary>
    public bool IsObjectActive(ScriptableObject soRef)
    {
        return currentLevel && currentLevel.IsObjectActive(soRef);
    }

    public void SpawnRat()
    {
        var rat = Instantiate(SingletonSO<GlobalRef>.I.RatPrefab);
        _rats.Add(rat);
        SingletonMB<RestaurantEvents>.I.RatSpawn(rat);
    }

    void OnCustomerSpawned(CustomerGroup customerGroup)
    {
        _customerGroups.Add(customerGroup);
    }

    void OnCustomerDespawned(CustomerGroup customerGroup)
    {
        _customerGroups.Remove(customerGroup);
    }

    /// <summary>
    /// Every group waiting at the cash register pays.
    /// </summary>
    public void TriggerCashier()
    {
        foreach (var customerGroup in _customerGroups.Where(customerGroup => customerGroup.WantToPay).ToList())
            customerGroup.Pay();
    }
}
