/*
 * Runs a two-step dough mini-game. In the first step the player bashes words until wordBashCount
 * is reached, and each bash shakes the dough and moves its animation forward. In the second step
 * the precook buttons must be pressed one at a time in array order, and each press advances the
 * dough sprite's state and hides that button. Play subscribes HandleWordBash to the WordTracker
 * bash event before base.Play, and that handler raises the counter Play waits on. OnDestroy
 * removes the listener and disposes the token source used for the button awaits.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using MB_Scripts;
using UnityEngine;
using DG.Tweening;
using Core.Words;

namespace Core.MiniGame
{
    public class MiniGameDoughMartabak : MiniGame
    {
        [SerializeField] private int wordBashCount;
        [SerializeField] private GameObject step1Object;
        [SerializeField] private GameObject step2Object;
        [SerializeField] private ButtonKeyObject[] step2PrecookButtons;
        [SerializeField] private float punchPower = 10f;
        [SerializeField] private Transform step1DoughTransform;
        [SerializeField] private Animator step1DoughAnimator;
        [SerializeField] private SpriteState dough;

        private Vector3 _doughOriPos;
        private Tweener _doughPunchTween;
        private int _wordBashCounter;
        /// <summary>
        /// Passed to every precook button await and disposed in OnDestroy.
        /// </summary>
        private readonly CancellationTokenSource _cts = new();

        protected override async void Play()
        {
            SingletonMB<WordTracker>.I.OnBash.AddListener(HandleWordBash);

            base.Play();

            _wordBashCounter = 0;
            _doughOriPos = step1DoughTransform.localPosition;

            step1Object.SetActive(true);
            step2Object.SetActive(false);

            // Checked once per frame until HandleWordBash has counted enough bashes; a
            // wordBashCount of 0 or less passes at once.
            await UniTask.WaitUntil(() => _wordBashCounter >= wordBashCount);

            step1Object.SetActive(false);
            step2Object.SetActive(true);

            // Every button is locked before the step event fires, so only the button the loop
            // below enables can be pressed.
            foreach (ButtonKeyObject precooker in step2PrecookButtons)
            {
                precooker.SetReceiveInput(false);
            }

            OnMiniGameNextStep.Invoke();

            for (int i = 0; i < step2PrecookButtons.Length; i++)
            {
                step2PrecookButtons[i].SetReceiveInput(true);
                await step2PrecookButtons[i].OnKeyPressed.ToUniTask(_cts.Token);
                dough.State += 1;

                step2PrecookButtons[i].gameObject.SetActive(false);
            }

            DelayInvokeSuccess(0);
        }

        private void HandleWordBash()
        {
            // Bashes made while input is off are ignored and not counted.
            if (!receiveInputController.value) return;

            Vector3 randomDirection = Random.Range(0, 4) switch
            {
                0 => Vector3.right,
                1 => Vector3.up,
                2 => Vector3.left,
                3 => Vector3.down,
                _ => Vector3.up
            };

            // Killing the running punch and restoring the saved position keeps quick bashes from
            // stacking offsets and moving the dough away from where it started.
            _doughPunchTween?.Kill();
            step1DoughTransform.localPosition = _doughOriPos;
            _doughPunchTween = step1DoughTransform.DOPunchPosition(randomDirection * punchPower, 0.1f)
                .SetLink(step1DoughTransform.gameObject);
            _wordBashCounter++;

            // The value stays below 1: with wordBashCount 4, three bashes give 0.75 and a fourth
            // gives 0.9999.
            float percentage = Mathf.Clamp((float)_wordBashCounter / wordBashCount, 0, 0.9999f);

            DOTween.To(() => step1DoughAnimator.GetFloat("Motion"), v => step1DoughAnimator.SetFloat("Motion", v), percentage, 0.1f).SetLink(step1DoughAnimator.gameObject);
        }

        private void OnDestroy()
        {
            SingletonMB<WordTracker>.I.OnBash.RemoveListener(HandleWordBash);

            _cts.Dispose();
        }
    }
}
