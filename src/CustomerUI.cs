using System;
using System.Collections.Generic;
using System.Threading;
using Core.Dish;
using Core.Words;
using Core.Words.Generator;
using Cysharp.Threading.Tasks;
using RS.Util;
using UnityEngine;

/// <summary>
/// What a customer group shows over its first customer: the ordered dishes, the patience hearts and
/// the word that serves it. The word takes input only while a real dish on the tray can serve part
/// of the order.
/// </summary>
public class CustomerUI : MonoBehaviour
{
    /// <summary>
    /// Raised for every serving word typed, before the group is served.
    /// </summary>
    public static event Action WordTyped;

    public DishRequester dishRequester;
    public PatienceIndicatorUI patienceIndicator;
    public WordObject wordObject;

    private bool _canBeServed;

    /// <summary>
    /// The serving words come from the restaurant's "customer" generator, or its default one.
    /// </summary>
    void Awake()
    {
        wordObject.TextGenerator = new RestaurantTextGenerator { key = "customer" };
    }

    void OnEnable()
    {
        dishRequester.OnDishesChanged.AddListener(RefreshServable);
        RefreshServable();
    }

    void OnDisable()
    {
        dishRequester.OnDishesChanged.RemoveListener(RefreshServable);
    }

    public void Request(List<FinalNode> dishes, bool isAnyDish, Func<CancellationToken, UniTask> serve)
    {
        wordObject.SetCompleteCheck(async ct =>
        {
            WordTyped?.Invoke();
            await serve(ct);
        });
        // A side quest can hide the hearts; the patience still runs.
        patienceIndicator.gameObject.SetActive(!SingletonMB<SideQuestManager>.I.hidePatience);
        dishRequester.isAnyDish = isAnyDish;
        dishRequester.SetDishes(dishes);
        SingletonMB<RestaurantEvents>.I.DishRequested(this);
        EventBus<CustomerDishRequestEvent>.Raise(new CustomerDishRequestEvent { CustomerUI = this });
    }

    public void SetPatience(float value)
    {
        patienceIndicator.Value = value;
    }

    void RefreshServable()
    {
        bool canBeServed = dishRequester.canCompletes.Contains(true);
        wordObject.receiveInputController.SetSameAnd(canBeServed);
        // Raised each time the order becomes servable, not on every tray change.
        if (canBeServed && !_canBeServed)
            EventBus<CustomerCanBeServedEvent>.Raise(new CustomerCanBeServedEvent { CustomerUI = this });
        _canBeServed = canBeServed;
    }
}
