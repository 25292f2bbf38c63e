/*
 * Drives the endless restaurant mode. Setup prepares the wave, pause flags, restored totals, chef,
 * and upgrade effects, and then switches the game state to Gameplay. Update advances two shared
 * clocks each frame and ticks the level wave with the scaled one. Dispose writes the sales, served
 * and angry totals into the save data under one key, which Setup reads back on the next run.
 */
using System;
using Core;
using Core.Dish;
using Core.LevelManagement;
using MB_Scripts;
using ObdeVio.TCS.Events;
using RS.Util;
using Sirenix.OdinInspector;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class EndlessUpdater : RestaurantUpdater
{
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

    private Level currentLevel => SingletonSO<GlobalRef>.I.CurrentLevel;

    public override float GetTimeScale()
    {
        // Maps a globalSpeed of 0 to 1 onto -1 to 1; for example, 0.5 becomes 0, and the balance
        // span then scales from that.
        var speedScale = Mathf.Lerp(-1, 1, SingletonSO<EndlessSettings>.I.globalSpeed.Value);
        return SingletonSO<GameBalance>.I.timescaleSpan
            .Scale(speedScale)
            .Apply(1);
    }

    public override void Dispose()
    {
        base.Dispose();
        
        // Stored as a three-int tuple; Setup expects this shape when loading.
        var restaurantState = new Tuple<int, int, int>(
            SingletonSO<GlobalRef>.I.totalSales.Value,
            SingletonSO<GlobalRef>.I.totalCustomerServed.Value,
            SingletonSO<GlobalRef>.I.totalCustomerAngry.Value
            );

        SingletonSO<SavingManager>.I.saveData.SaveState("endlessState", restaurantState);
        SingletonSO<SavingManager>.I.Save();
    }

    public override void Update()
    {
        if (SingletonSO<GlobalRef>.I.isPaused.Value) return;
        
        // Time runs four times faster while no customer group is present. For example, deltaTime
        // 0.02 with a restaurant time scale of 1.5 adds 0.02 × 1.5 × 4 = 0.12.
        float timeScaleMod = SingletonMB<RestaurantManager>.I.HasCustomerGroup ? 1 : 4;
        timeElapsed += Time.deltaTime * SingletonMB<RestaurantManager>.I.GetTimeScale() * timeScaleMod;
        // This clock ignores the restaurant time scale and the modifier and tracks plain frame
        // time.
        timeElapsedNormal += Time.deltaTime;
        
        currentLevel.TickWave(timeElapsed);
    }

    /// <summary>
    /// The order matters: pause flags and totals are set before LevelChangedEvent is raised, and
    /// the state switches to Gameplay last.
    /// </summary>
    public override void Setup()
    {
        currentLevel.SetupWave();
        
        SingletonSO<GlobalRef>.I.SetCanPause(true);
        SingletonSO<GlobalRef>.I.TogglePauseMenu(false);
        SingletonSO<GlobalRef>.I.ToggleForcePause(false);

        // A missing state casts to null, so each total falls back to 0 through ?? 0.
        var loadedState = SingletonSO<SavingManager>.I.saveData.LoadState("endlessState");
        try
        {
            var saveState = (Tuple<int, int, int>) loadedState;
            SingletonSO<GlobalRef>.I.totalSales.Value = saveState?.Item1 ?? 0;
            SingletonSO<GlobalRef>.I.totalCustomerServed.Value = saveState?.Item2 ?? 0;
            SingletonSO<GlobalRef>.I.totalCustomerAngry.Value = saveState?.Item3 ?? 0;
        }
        catch (InvalidCastException)
        {
            // A stored two-int tuple fails the first cast; only sales and served are then
            // restored, and the angry count keeps whatever value it already had.
            var saveState = (Tuple<int, int>) loadedState;
            SingletonSO<GlobalRef>.I.totalSales.Value = saveState?.Item1 ?? 0;
            SingletonSO<GlobalRef>.I.totalCustomerServed.Value = saveState?.Item2 ?? 0;
        }

        SingletonMB<Chef>.I.SetChef(SingletonSO<GlobalRef>.I.defaultChef);
        SingletonMB<Chef>.I.SetToWorld(SingletonMB<RestaurantManager>.I.chefLocation.transform);
        
        EventBus<LevelChangedEvent>.Raise(new LevelChangedEvent());
        
        //Apply Player Upgrade
        SingletonMB<SideQuestManager>.I.ResetSideQuestEffect();
        // Side quest modifiers are reset before the upgrade effect is applied, so the upgrades
        // start from the defaults.
        SingletonSO<GlobalRef>.I.UpgradeData.ApplyEffect();
        
        SingletonMB<GlobalRestaurantManager>.I.State = GlobalRestaurantManager.GameState.Gameplay;
    }
}
