/*
 * Hides every chopping part, then runs the parts one after another in array order: each is
 * initialized, awaited until its completion event fires, and then deinitialized. Success is
 * reported after the last part finishes.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Core.MiniGame
{
    public class MiniGameMartabak : MiniGame
    {
        [SerializeField] private MiniGameChoppingPart[] stepChoppings;

        private readonly CancellationTokenSource _cts = new();
        
        protected override async void Play()
        {
            base.Play();

            foreach (var choppingPart in stepChoppings)
            {
                choppingPart.gameObject.SetActive(false);
            }

            foreach (var choppingPart in stepChoppings)
            {
                choppingPart.Initialize();
                // The next part waits until this event fires; the token is disposed in OnDestroy.
                await choppingPart.OnChoppingComplete.ToUniTask(_cts.Token);
                choppingPart.DeInitialize();
            }
            
            DelayInvokeSuccess();
        }

        private void OnDestroy()
        {
            _cts.Dispose();
        }
    }
}
