/*
 * A topping-order minigame: a row of target slots gets random toppings, and the player must add
 * matching toppings slot by slot. Order slot states use 0 for empty, 1 for the active-slot marker,
 * and topping + 2 for a placed topping. A wrong topping fails at once. FinishTopping succeeds only
 * if enough correct toppings were placed before it is called.
 */
using UnityEngine;
using System.Linq;
using MB_Scripts;
using I2.Loc;
using UnityEngine.UI;

namespace Core.MiniGame
{
    public class MiniGameBibimbap : MiniGame
    {
        [Header("References")]
        [SerializeField] private SpriteState[] targetToppings;
        [SerializeField] private SpriteState[] orderToppings;

        /// <summary>
        /// Index of the order slot the next topping goes into; it advances only on a correct
        /// topping.
        /// </summary>
        private int _currentOrderIndex;
        
        protected override void Play()
        {
            base.Play();
            InitializeMiniGameBibimbap();
        }

        private void InitializeMiniGameBibimbap()
        {
            foreach (SpriteState topping in targetToppings)
            {
                // With int arguments Random.Range excludes the upper bound, so any state from 0 to
                // StateCount - 1 can be picked.
                var randomIndex = UnityEngine.Random.Range(0, topping.StateCount);
                topping.State = randomIndex;
            }
        
            foreach (SpriteState topping in orderToppings)
            {
                topping.SetFirst();
            }

            // State 1 marks the first slot as the active one.
            orderToppings[0].State = 1;
        }

        public void AddTopping(int topping)
        {
            // States 0 and 1 are reserved for empty and active, so topping n is stored as state n
            // + 2 and compared the same way.
            var offset = 2;
            orderToppings[_currentOrderIndex].State = topping + offset;

            // A topping past the last target matches none, so it fails like a wrong one.
            if (_currentOrderIndex < targetToppings.Length && orderToppings[_currentOrderIndex].State == targetToppings[_currentOrderIndex].State + offset)
            {
                _currentOrderIndex++;

                // The next slot gets the active marker only while the index is at most 4.
                if (_currentOrderIndex <= 4)
                {
                    orderToppings[_currentOrderIndex].State = 1;
                }
            }
            else
            {
                DelayInvokeFailure(0.3f);
            }
        }

        public void FinishTopping()
        {
            // The last order slot is shown in its final state whether the order succeeds or fails.
            orderToppings.Last().SetLast();
            
            // Success requires the index to sit on the last order slot, i.e. one fewer correct
            // toppings than there are order slots.
            if (_currentOrderIndex == orderToppings.Length - 1)
            { 
                DelayInvokeSuccess(0, 0.5f); 
                return; 
            }
            DelayInvokeFailure(0.5f);
        }
    }
}
