using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Core.Words;
using Cysharp.Threading.Tasks;
using RS.Util;
using UnityEngine;

/// <summary>
/// A party of customers. It comes in through the door and takes a free seat: a table's (a Seat with
/// a Table) to dine in, a standing spot (a Seat without one) to take out; with none free it waits
/// at the door. It then orders its dishes and waits with patience: hearts that run out with
/// restaurant time. Typing its word serves it the ordered dishes that are on the tray; each dish
/// served while others are still missing gives back a heart, unless a side quest forbids that
/// bonus patience. Once served it eats (dining in), then waits at the cash register and pays the
/// dishes' prices plus a tip that shrinks with the patience left. A group whose patience runs out
/// leaves angry and pays nothing.
/// </summary>
public class CustomerGroup : MonoBehaviour
{
    // A customer type's eatDurationMod scales the hearts, as the wiki shows (3 by default).
    private const int MaxHeart = 3;
    private const float HeartDuration = 20f;
    private const float EatDuration = 5f;
    private const float ForgetDelay = 3f;

    public static event Action<CustomerGroup> OnCustomerSpawned;
    public static event Action<CustomerGroup> OnCustomerDespawned;

    /// <summary>
    /// Called once when the group is gone, however it left.
    /// </summary>
    public Action CustomerDespawned;

    public CustomerTypeSO customerType;

    private readonly List<Actor> _customers = new List<Actor>();
    private readonly List<FinalNode> _servedDishes = new List<FinalNode>();
    private List<FinalNode> _dishes;
    private bool _dineIn;
    private Transform _door;
    private Seat _seat;
    private CustomerUI _customerUI;
    private float _patience;
    private float _maxPatience;
    private bool _waitingForDishes;
    private bool _countdownPaused;
    private int _bill;
    private int _heartCount;

    public Actor firstCustomer => _customers[0];
    public WordObject wordObject => _customerUI.wordObject;
    public bool CountdownEnabled => _waitingForDishes && !_countdownPaused;
    public bool WantToPay { get; private set; }

    /// <summary>
    /// The group orders count dishes drawn from the current level.
    /// </summary>
    public static CustomerGroup Spawn(CustomerTypeSO customerType, bool dineIn, int count, Transform door)
    {
        return Spawn(customerType, dineIn, true, count, SingletonMB<RestaurantManager>.I.currentLevel.GenerateDishes(count), door);
    }

    /// <summary>
    /// Without patience the group waits for its dishes as long as it takes.
    /// </summary>
    public static CustomerGroup Spawn(CustomerTypeSO customerType, bool dineIn, bool patience, int count, List<FinalNode> dishes, Transform door)
    {
        var cg = new GameObject(customerType.name).AddComponent<CustomerGroup>();
        cg.customerType = customerType;
        cg._dineIn = dineIn;
        cg._dishes = dishes;
        cg._door = door;
        if (!patience) cg.PauseCountdown();

        for (int i = 0; i < count; i++)
        {
            var actor = Instantiate(SingletonSO<GlobalRef>.I.ActorPrefab, cg.transform);
            actor.customerGroup = cg;
            actor.walkSpeed = SingletonSO<GameBalance>.I.GetWalkSpeed(new NumberModifier());
            actor.SetSprite(customerType.sprites.GetRandom());
            actor.SetToWorld(door);
            cg._customers.Add(actor);
        }

        // The order waits hidden over the first customer until the group is seated.
        cg._customerUI = Instantiate(SingletonSO<GlobalRef>.I.CustomerUIPrefab, cg.firstCustomer.headPosition);
        cg._customerUI.gameObject.SetActive(false);

        SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.CustomerEnter);
        OnCustomerSpawned?.Invoke(cg);
        EventBus<CustomerSpawned>.Raise(new CustomerSpawned { CustomerGroup = cg });
        SingletonMB<RestaurantEvents>.I.CustomerSpawn(cg);
        return cg;
    }

    public void PauseCountdown()
    {
        _countdownPaused = true;
    }

    /// <summary>
    /// Called by the cash register for a group that wants to pay.
    /// </summary>
    public void Pay()
    {
        WantToPay = false;
        SingletonSO<GlobalRef>.I.totalSales.Value += _bill;
        PopupUI.SpawnScore("+" + _bill, _heartCount, firstCustomer.headPosition.position);
        SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.Cashier);
        EventBus<CustomerPayEvent>.Raise(new CustomerPayEvent { CustomerGroup = this });
        if (!FindObjectsOfType<CustomerGroup>().Any(cg => cg.WantToPay))
            FindObjectOfType<CashRegister>().OnCannotTrigger.Invoke();
    }

    private void Start()
    {
        Run(this.GetCancellationTokenOnDestroy()).Forget();
    }

    private void Update()
    {
        if (!CountdownEnabled || SingletonSO<GlobalRef>.I.isPaused.Value) return;
        _patience = Mathf.Max(0, _patience - Time.deltaTime * SingletonMB<RestaurantManager>.I.GetTimeScale());
        _customerUI.SetPatience(_patience / _maxPatience);
    }

    private void OnDestroy()
    {
        // Also reached when the restaurant is force-closed or the scene unloads.
        if (_seat) _seat.available = true;
        OnCustomerDespawned?.Invoke(this);
        CustomerDespawned?.Invoke();
        EventBus<global::CustomerDespawned>.Raise(new global::CustomerDespawned { CustomerGroup = this });
    }

    private async UniTask Run(CancellationToken ct)
    {
        await UniTask.WaitUntil(() => (_seat = FindSeat()) != null, PlayerLoopTiming.Update, ct);
        _seat.available = false;
        var table = _seat.GetComponent<Table>();
        // At a table the customers take its left and right seats in turn.
        await UniTask.WhenAll(_customers.Select((actor, i) =>
            actor.GoToWorld(table ? (i % 2 == 0 ? table.left : table.right).transform : _seat.transform, WalkType.Normal, ct)).ToArray());

        Order();
        if (customerType.forgetDish)
        {
            await AsyncUtil.WaitRestaurantTime(ForgetDelay, ct);
            _customerUI.dishRequester.Forget();
        }

        await UniTask.WaitUntil(() => !_waitingForDishes || _patience <= 0, PlayerLoopTiming.Update, ct);
        if (_waitingForDishes)
        {
            _waitingForDishes = false;
            SingletonSO<GlobalRef>.I.totalCustomerAngry.Value++;
            SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.CustomerAngry);
            Instantiate(SingletonSO<GlobalRef>.I.angryVFX, firstCustomer.headPosition);
            await Leave(ct);
            return;
        }

        _customerUI.gameObject.SetActive(false);
        if (_dineIn)
        {
            var eating = Instantiate(SingletonSO<GlobalRef>.I.eatingVFX, _seat.transform.position, Quaternion.identity, transform);
            eating.SetSprites(_servedDishes.Select(dish => dish.sprite).ToList());
            await AsyncUtil.WaitRestaurantTime(EatDuration, ct);
            Destroy(eating.gameObject);
        }

        WantToPay = true;
        FindObjectOfType<CashRegister>().OnCanTrigger.Invoke();
        SingletonMB<RestaurantEvents>.I.CustomerWantToPay(this);
        await UniTask.WaitUntil(() => !WantToPay, PlayerLoopTiming.Update, ct);
        await Leave(ct);
    }

    private Seat FindSeat()
    {
        return FindObjectsOfType<Seat>().FirstOrDefault(seat => seat.available && (seat.GetComponent<Table>() != null) == _dineIn);
    }

    private void Order()
    {
        _maxPatience = customerType.eatDurationMod.Apply((float)MaxHeart) * HeartDuration;
        _patience = _maxPatience;
        _waitingForDishes = true;
        _customerUI.gameObject.SetActive(true);
        _customerUI.SetPatience(1);
        _customerUI.Request(_dishes, customerType.anyDish, Serve);
        SingletonMB<RestaurantEvents>.I.CustomerRequestDish(this);
        EventBus<CustomerRequestEvent>.Raise(new CustomerRequestEvent { CustomerGroup = this });
    }

    /// <summary>
    /// The serving word's complete check.
    /// </summary>
    private async UniTask Serve(CancellationToken ct)
    {
        if (!_waitingForDishes) return;
        var requester = _customerUI.dishRequester;
        var dishes = requester.TakeDishes();
        if (dishes.Count == 0) return;
        _servedDishes.AddRange(dishes);
        SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.FoodServed);

        if (!requester.IsComplete)
        {
            if (!SingletonMB<SideQuestManager>.I.noBonusPatience)
                _patience = Mathf.Min(_maxPatience, _patience + HeartDuration * dishes.Count);
            return;
        }

        _waitingForDishes = false;
        _heartCount = Mathf.CeilToInt(_patience / HeartDuration);
        int tips = Mathf.RoundToInt(customerType.BonusTips * _patience / _maxPatience);
        _bill = _servedDishes.Sum(dish => dish.price) + tips;
        SingletonSO<GlobalRef>.I.totalCustomerServed.Value++;
        SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.CustomerHappy);
        PopupUI.SpawnHeart(_heartCount.ToString(), firstCustomer.headPosition.position);
        EventBus<CustomerServedEvent>.Raise(new CustomerServedEvent { Customer = this, Dish = _servedDishes.ToArray(), HeartCount = _heartCount });
        SingletonMB<RestaurantEvents>.I.CustomerServed(this);
    }

    private async UniTask Leave(CancellationToken ct)
    {
        _customerUI.gameObject.SetActive(false);
        _seat.available = true;
        _seat = null;
        await UniTask.WhenAll(_customers.Select(actor => actor.GoToWorld(_door, WalkType.Normal, ct)).ToArray());
        SingletonMB<RestaurantEvents>.I.CustomerLeft(this);
        Destroy(gameObject);
    }
}
