/*
 * Hands a cashier trigger to the RestaurantManager singleton one frame after Trigger is called;
 * being async void, callers cannot await it.
 */
using UnityEngine;
using UnityEngine.Events;
using Cysharp.Threading.Tasks;

public class CashRegister : MonoBehaviour
{
    public Core.Words.WordStack wordStack;

    public async void Trigger()
    {
        await UniTask.Yield();
        SingletonMB<RestaurantManager>.I.TriggerCashier();
    }


    public UnityEvent OnCanTrigger = new UnityEvent();
    public UnityEvent OnCannotTrigger = new UnityEvent();
}
