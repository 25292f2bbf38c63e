using System.Collections.Generic;
using System.Linq;
using Core.LevelManagement;
using Cysharp.Threading.Tasks;

/// <summary>
/// Sends customer groups in on the inherited schedule. Setup rolls every group of a counted wave
/// in advance from the wave's seed (waveData, whose scores add up to maxScore for the level goals);
/// a wave without a count (endless) rolls each group as it comes. With maxCustomerGroup above zero,
/// a group waits at the door while that many groups are in the restaurant.
/// </summary>
public class WaveSpawnCustomer : AbstractWaveDurationTrigger
{
    public enum EatType { Mix, DineIn, TakeOut }

    public EatType eatType;
    public List<CustomerTypeWeight> customerTypes = new List<CustomerTypeWeight>();
    public List<IntWeight> customerCounts = new List<IntWeight>();
    public int maxCustomerGroup;

    public List<WaveData> waveData { get; private set; } = new List<WaveData>();
    public int maxScore { get; private set; }

    private System.Random _rng;
    private int _spawnIndex;

    public override void Setup(int seed, Level level)
    {
        base.Setup(seed, level);
        _rng = new System.Random(seed);
        _spawnIndex = 0;
        waveData = new List<WaveData>();
        for (int i = 0; i < Count; i++)
            waveData.Add(new WaveData(this, _rng));
        maxScore = waveData.Sum(data => data.maxScore);
    }

    public override void Trigger()
    {
        var data = _spawnIndex < waveData.Count ? waveData[_spawnIndex] : new WaveData(this, _rng);
        _spawnIndex++;
        Spawn(data).Forget();
    }

    private async UniTask Spawn(WaveData data)
    {
        var restaurant = SingletonMB<RestaurantManager>.I;
        if (maxCustomerGroup > 0)
            await UniTask.WaitUntil(() => restaurant.CustomerGroupCount < maxCustomerGroup, PlayerLoopTiming.Update, restaurant.GetCancellationTokenOnDestroy());
        // In endless mode the settings can turn patience off.
        bool patience = !level.isEndless || SingletonSO<EndlessSettings>.I.enableCustomerPatience.Value;
        CustomerGroup.Spawn(data.customerType, data.dineIn, patience, data.customerCount, data.dishes, restaurant.door.transform);
    }

    public float GetCustomerMinFoodDifficulty() => customerTypes.Min(type => type.value.foodDifficulty.x);

    public float GetCustomerMaxFoodDifficulty() => customerTypes.Max(type => type.value.foodDifficulty.y);
}
