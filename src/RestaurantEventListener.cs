/*
 * Unlocks save content keyed by "served:" plus the customer type's name on each customer-served
 * event. It registers the binding in Awake and deregisters that same instance in OnDestroy.
 */
using RS;
using RS.Util;
using UnityEngine;

public class RestaurantEventListener : MonoBehaviour
{
    private EventBinding<CustomerServedEvent> _dishServedBinding;

    private void Awake()
    {
        _dishServedBinding = new EventBinding<CustomerServedEvent>(OnDishServed);
        EventBus<CustomerServedEvent>.Register(_dishServedBinding);
    }

    private void OnDestroy()
    {
        EventBus<CustomerServedEvent>.Deregister(_dishServedBinding);
    }

    private void OnDishServed(CustomerServedEvent obj)
    {
        SingletonSO<SavingManager>.I.saveData.UnlockContent("served:" + obj.Customer.customerType.name);
    }
}
