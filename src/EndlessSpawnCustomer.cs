/*
 * Spawns customer groups endlessly. The first group comes once the time passes StartSpawn, and
 * another follows at each multiple of RepeatEvery seconds after that. Each spawn request waits
 * until fewer than MaxCustomerGroup spawned groups are alive, then builds a WaveData from seeded
 * random draws and spawns the group at the restaurant door. The live-group counter is static, so
 * all instances share it and every Setup resets it. Dispose cancels spawn requests that are still
 * pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Core.LevelManagement;
using Cysharp.Threading.Tasks;
using UnityEngine;

public class EndlessSpawnCustomer : IWave, IDisposable
{
    public List<IntWeight> CustomerCounts = new();
    public int StartSpawn;
    public int RepeatEvery;
    public int MaxCustomerGroup;

    public List<CustomerTypeSO> CustomerTypes = new();
    public bool CustomerPatience;
    public EatType eatType;
    public enum EatType { Mix, DineIn, TakeOut }

    public List<WaveData> waveData { get; private set; } = new();
    
    private bool _started;
    private int _lastSpawnSecond;
    private System.Random _rng;
    private Level _level;
    private Door _door;
    /// <summary>
    /// Counts groups spawned here that have not yet despawned. Spawn raises it, and each group's
    /// despawn callback lowers it.
    /// </summary>
    private static int _allEndlessCustomer;
    
    public void Setup(int seed, Level level)
    {
        _started = false;
        waveData = new();
        _level = level;
        _rng = new System.Random(seed);
        _allEndlessCustomer = 0;

        _door = RestaurantManager.I.door;
    }
    
    public void Tick(float currentTime)
    {
        if (!_started)
        {
            // The comparison is strict, so a tick exactly at StartSpawn does not start spawning.
            if (currentTime > StartSpawn)
            {
                Trigger();

                _started = true;
                // Recording this second keeps the repeat branch from firing again within the same
                // second.
                _lastSpawnSecond = (int)currentTime;
            }
        }
        else if ((int)currentTime % RepeatEvery == 0 && (int)currentTime != _lastSpawnSecond)
        {
            // This fires on the first tick of each whole second that is a multiple of RepeatEvery.
            // A RepeatEvery of 0 throws DivideByZeroException.
            _lastSpawnSecond = (int)currentTime;
            Trigger();
        }
    }
    
    /// <summary>
    /// Builds one group's wave. The chosen customer type's difficulty bounds are mapped with
    /// MathUtil.LerpInvExp between the level's lowest and highest food difficulty, then passed to
    /// dish generation as normalized bounds.
    /// </summary>
    private WaveData CreateWaveData()
    {
        // The generator is seeded by Setup. Min and Max throw when the level has no customer type
        // weights.
        float minFoodDifficulty = _level.customerTypeWeights.Min(t => t.value.foodDifficulty.x);
        float maxFoodDifficulty = _level.customerTypeWeights.Max(t => t.value.foodDifficulty.y);
        CustomerTypeSO customerType = _level.customerTypeWeights.GetWeightedRandom((item) => item.weight, _rng).value;
        int customerCount = CustomerCounts.GetWeightedRandom((vw => vw.weight), _rng).value;
        // Mix dines in with probability one half, and TakeOut never dines in.
        bool dineIn = 
            eatType == EatType.DineIn || 
                (eatType == EatType.Mix && _rng.NextDouble() < 0.5);
        
        Vector2 customerDifficulty = customerType.foodDifficulty;
        
        float customerWaveDifficultyMin =  MathUtil.LerpInvExp(
            minFoodDifficulty, 
            maxFoodDifficulty, 
            customerDifficulty.x);
        
        float customerWaveDifficultyMax =  MathUtil.LerpInvExp(
            minFoodDifficulty, 
            maxFoodDifficulty, 
            customerDifficulty.y);
        
        List<FinalNode> dishes = _level.GenerateDishesNormalized(
            amount: customerCount,
            minDifficultyNormalized: customerWaveDifficultyMin,
            maxDifficultyNormalized: customerWaveDifficultyMax,
            _rng
        );
        
        return new WaveData.Builder()
            .WithCustomerType(customerType)
            .WithCustomerCount(customerCount)
            .WithDishes(dishes)
            .WithDineIn(dineIn)
            .Build();
    }

    private CancellationTokenSource _cts = new CancellationTokenSource();
    
    private void Trigger()
    {
        // Not awaited, so Tick never blocks and several spawns may be waiting at once.
        Spawn().Forget();
    }

    private async UniTask Spawn()
    {
        await UniTask.WaitUntil(() => _allEndlessCustomer < MaxCustomerGroup, PlayerLoopTiming.Update,
            cancellationToken: _cts.Token);

        if (_cts.IsCancellationRequested)
        {
            return;
        }

        // Counted before the group exists, so other waiting spawns see the slot as taken.
        _allEndlessCustomer += 1;
        WaveData waveData = CreateWaveData();
        CustomerGroup cg = CustomerGroup.Spawn(waveData.customerType, waveData.dineIn, CustomerPatience, waveData.customerCount, waveData.dishes, _door.transform);
        cg.CustomerDespawned = () => _allEndlessCustomer -= 1;
        
        // When patience is off, the new group's countdown is paused only after one fixed update.
        await UniTask.WaitForFixedUpdate(_cts.Token);
        
        if (!CustomerPatience)
        {
            cg.PauseCountdown();
        }
    }

    public float GetEndTime()
    {
        return 0;
    }

    public void Dispose()
    {
        // Cancels every spawn still waiting on this instance's token.
        _cts.Cancel();
        _cts.Dispose();
    }
}
