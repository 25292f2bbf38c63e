using Cysharp.Threading.Tasks;
using I2.Loc;
using System.Collections.Generic;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Core.MiniGame
{
    /// <summary>
    /// Two phases: pick a topping, then clear each chopping part in order; the chosen topping is
    /// passed as the success index.
    /// </summary>
    public class MiniGameTerangBulan : MiniGame
    {
        [SerializeField] private TMP_Text promptText;
        [SerializeField] private GameObject step1;
        [SerializeField] private MiniGameChoppingPart[] stepChoppings;
        [SerializeField] private List<LocalizedString> prompts = new List<LocalizedString>();
        [SerializeField] private SpriteState terangBulan;

        private UnityEvent _onToppingSelected = new UnityEvent();
        private CancellationTokenSource _cts = new CancellationTokenSource();


        protected override async void Play()
        {
            // Activate only Topple Selection
            step1.SetActive(true);

            // Disable all Chopping Game Objects
            foreach (var chopping in stepChoppings)
            {
                chopping.gameObject.SetActive(false);
            }

            // Change text to Step 1 text (Topping Selection)
            promptText.GetComponent<Localize>()?.SetTerm(prompts[0].mTerm);

            base.Play();

            // Await Topping Selection
            await _onToppingSelected.ToUniTask(_cts.Token);
            step1.SetActive(false);


            // Change text to Step 2 text (Chopping)
            promptText.GetComponent<Localize>()?.SetTerm(prompts[1].mTerm);

            GameObject lastChoppingGO = null;

            foreach (var chopping in stepChoppings)
            {
                // Hides the previous chopping part only when the next one begins, so the last one
                // stays visible at the end.
                lastChoppingGO?.SetActive(false);

                lastChoppingGO = chopping.gameObject;

                chopping.Initialize();

                OnMiniGameNextStep.Invoke();

                await chopping.OnChoppingComplete.ToUniTask(_cts.Token);
                chopping.DeInitialize();
            }
            DelayInvokeSuccess(terangBulan.State);
        }

        private void OnDestroy()
        {
            _cts.Dispose();
        }

        public void ChooseTopping(int index)
        {
            // The index becomes the dish's sprite state and later the success index argument.
            terangBulan.State = index;
            _onToppingSelected?.Invoke();
        }


    }
}
