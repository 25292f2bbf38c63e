using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Dish
{
    /// <summary>
    /// A customer's order. For each requested dish, completes says whether it was served and
    /// canCompletes whether a real dish on the tray would serve it now; each tray dish counts for
    /// one request. An any-dish order takes whatever dish the tray holds. A forget-dish order still
    /// wants its own dishes but no longer shows them.
    /// </summary>
    public class DishRequester : MonoBehaviour
    {
        public UnityEvent OnDishesChanged = new UnityEvent();
        public List<FinalNode> requestedDishes = new List<FinalNode>();
        public List<bool> completes = new List<bool>();
        public List<bool> canCompletes = new List<bool>();
        public bool isForgetDish;
        public bool isAnyDish;

        public bool IsComplete => completes.All(complete => complete);

        void OnEnable()
        {
            SingletonMB<Tray>.I.OnSlotChanged.AddListener(UpdateCanCompletes);
            UpdateCanCompletes();
        }

        void OnDisable()
        {
            SingletonMB<Tray>.I.OnSlotChanged.RemoveListener(UpdateCanCompletes);
        }

        public void SetDishes(List<FinalNode> dishes)
        {
            requestedDishes = new List<FinalNode>(dishes);
            completes = dishes.Select(_ => false).ToList();
            UpdateCanCompletes();
        }

        void UpdateCanCompletes()
        {
            var trayDishes = SingletonMB<Tray>.I.slots.Where(slot => !slot.isPreview).Select(slot => slot.item).ToList();
            canCompletes = new List<bool>();
            for (int i = 0; i < requestedDishes.Count; i++)
            {
                var dish = isAnyDish ? trayDishes.FirstOrDefault() : requestedDishes[i];
                canCompletes.Add(!completes[i] && dish != null && trayDishes.Remove(dish));
            }

            OnDishesChanged.Invoke();
        }

        /// <summary>
        /// Takes from the tray every dish that serves an open request (they jump to this requester)
        /// and returns them.
        /// </summary>
        public List<FinalNode> TakeDishes()
        {
            var taken = new List<FinalNode>();
            for (int i = 0; i < requestedDishes.Count; i++)
            {
                if (completes[i]) continue;
                var dish = requestedDishes[i];
                if (isAnyDish ? SingletonMB<Tray>.I.RemoveMostComplexDish(this, out dish) : SingletonMB<Tray>.I.RemoveDish(dish, this))
                {
                    completes[i] = true;
                    taken.Add(dish);
                }
            }

            UpdateCanCompletes();
            return taken;
        }

        public void Forget()
        {
            isForgetDish = true;
            OnDishesChanged.Invoke();
        }
    }
}
