/*
 * Mirrors a DishRequester's request list onto a fixed row of slot widgets. Slot i shows requested
 * dish i in the requester's forget or any mode, with that entry's can-complete flag as the
 * highlight. A slot is emptied once its entry is complete or when the list is shorter than the
 * row. While enabled, refreshes are driven by the requester's OnDishesChanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Dish
{
    [RequireComponent(typeof(DishRequester))]
    public class DishRequesterUI : MonoBehaviour
    {
        DishRequester dishRequester;
        public List<DishRequesterSlotUI> slots;

        void Awake()
        {
            dishRequester = GetComponent<DishRequester>();
        }

        void OnEnable()
        {
            // Unity runs Awake before OnEnable, so dishRequester is already set here; removing the
            // listener in OnDisable keeps a disabled UI from refreshing.
            dishRequester.OnDishesChanged.AddListener(RefreshUI);
        }

        void OnDisable()
        {
            dishRequester.OnDishesChanged.RemoveListener(RefreshUI);
        }

        public DishRequesterSlotUI GetSlotFor(FinalNode dish)
        {
            // Returns the first slot whose index holds this dish and is not yet complete, so with
            // duplicate dishes the earlier open entry wins; null means no open entry exists.
            for (int i = 0; i < slots.Count; i++)
            {
                var slot = slots[i];
                if (i < dishRequester.requestedDishes.Count
                    && dishRequester.requestedDishes[i] == dish
                    && !dishRequester.completes[i])
                {
                    return slot;
                }
            }
            return null;
        }

        public void RefreshUI()
        {
            for (int i = 0; i < slots.Count; i++)
            {
                var slot = slots[i];
                if (i < dishRequester.requestedDishes.Count)
                {
                    var dish = dishRequester.requestedDishes[i];
                    var complete = dishRequester.completes[i];
                    var canComplete = dishRequester.canCompletes[i];

                    if (!complete)
                    {
                        if (dishRequester.isForgetDish)
                        {
                            slot.SetForgetDish(dish);
                        }
                        else if (dishRequester.isAnyDish)
                        {
                            slot.SetAnyDish(dish, canComplete);
                        }
                        else
                        {
                            slot.SetDish(dish, canComplete);
                        }
                    }
                    else
                    {
                        slot.ClearDish();
                    }
                }
                else
                {
                    slot.ClearDish();
                }
            }
        }
    }
}
