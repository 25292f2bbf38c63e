/*
 * Finds a Chef in the scene on Awake and lets callers await that chef's WaitForSeconds for the
 * configured waitTime, passing the cancellation token through.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using System.Threading;

namespace MB_Scripts
{
    public class WaitChefHere : MonoBehaviour
    {
        [SerializeField] private float waitTime;
        
        private Chef _chef;

        private void Awake()
        {
            _chef = FindObjectOfType<Chef>();
        }

        public async UniTask Wait(CancellationToken ct = default)
        {
            await _chef.WaitForSeconds(waitTime, ct);
        }
    }
}
