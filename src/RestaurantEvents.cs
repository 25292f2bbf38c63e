/*
 * Scene-wide hub of UnityEvents for restaurant gameplay: customer spawns, dish and mini-game
 * requests, payment, service and departure, rat spawns and thefts, level start, tray changes and
 * intro collisions. Gameplay code calls the matching method, which forwards its argument to every
 * listener of the event. The customer-group methods drop a null group without raising anything,
 * while the others forward whatever they receive, null included.
 */
using Core.LevelManagement;
using UnityEngine;
using UnityEngine.Events;

public class RestaurantEvents : SingletonSceneMB<RestaurantEvents>
{
    /// <summary>
    /// Each event is created in its initializer, so listeners can subscribe before any method here
    /// has run.
    /// </summary>
    public UnityEvent<CustomerGroup> OnCustomerSpawn = new UnityEvent<CustomerGroup>();
    public UnityEvent<CustomerGroup> OnCustomerRequestDish = new UnityEvent<CustomerGroup>();
    public UnityEvent<CustomerUI> OnDishRequested = new UnityEvent<CustomerUI>();
    public UnityEvent<CustomerGroup> OnCustomerRequestMiniGame = new UnityEvent<CustomerGroup>();
    public UnityEvent<CustomerGroup> OnCustomerWantToPay = new UnityEvent<CustomerGroup>();
    public UnityEvent<CustomerGroup> OnCustomerServed = new UnityEvent<CustomerGroup>();
    public UnityEvent<CustomerGroup> OnCustomerLeft = new UnityEvent<CustomerGroup>();
    public UnityEvent<Rat> OnRatSpawn = new UnityEvent<Rat>();
    public UnityEvent<Rat> OnRatSteal = new UnityEvent<Rat>();
    public UnityEvent<Level> OnLevelStarted = new UnityEvent<Level>();
    /// <summary>
    /// Carries the added dish and the index of the tray slot it went into.
    /// </summary>
    public UnityEvent<FinalNode, int> OnTrayItemAdded = new UnityEvent<FinalNode, int>();
    public UnityEvent<GameObject> OnTrayFull = new UnityEvent<GameObject>();
    
    /// <summary>
    /// No method here raises this event, so it fires only when invoked directly on the field.
    /// </summary>
    public UnityEvent<GameObject> OnIntroCollider = new UnityEvent<GameObject>();
    
    public void CustomerSpawn(CustomerGroup cg)
    {
        // A null group returns silently, so listeners of the customer-group events never receive
        // null from these methods.
        if (cg == null)
        {
            return;
        }

        OnCustomerSpawn?.Invoke(cg);
    }

    public void RatSpawn(Rat rat)
    {
        OnRatSpawn?.Invoke(rat);
    }

    public void RatSteal(Rat rat)
    {
        OnRatSteal?.Invoke(rat);
    }

    public void CustomerWantToPay(CustomerGroup cg)
    {
        if (cg == null)
        {
            return;
        }

        OnCustomerWantToPay?.Invoke(cg);
    }

    public void CustomerRequestDish(CustomerGroup cg)
    {
        if (cg == null)
        {
            return;
        }

        OnCustomerRequestDish?.Invoke(cg);
    }

    public void DishRequested(CustomerUI customerUI)
    {
        OnDishRequested?.Invoke(customerUI);
    }

    public void CustomerRequestMiniGame(CustomerGroup cg)
    {
        if (cg == null)
        {
            return;
        }

        OnCustomerRequestMiniGame?.Invoke(cg);
    }

    public void CustomerServed(CustomerGroup cg)
    {
        if (cg == null)
        {
            return;
        }

        OnCustomerServed?.Invoke(cg);
    }

    public void CustomerLeft(CustomerGroup cg)
    {
        if (cg == null)
        {
            return;
        }

        OnCustomerLeft?.Invoke(cg);
    }

    public void TrayFull(GameObject trayObject)
    {
        OnTrayFull?.Invoke(trayObject);
    }

    public void TrayItemAdded(FinalNode dishItem, int slotIndex)
    {
        OnTrayItemAdded?.Invoke(dishItem, slotIndex);
    }

    public void LevelStarted(Level level)
    {
        OnLevelStarted?.Invoke(level);
    }
}
