/*
 * Base class for timed mini-game screens. Awake hooks the start and stop events to the global
 * mini-game flag, the result sound and self-destruction. Start then points the canvas at the UI
 * camera, fires the start event, starts the countdown and calls the subclass's Play. Each Update
 * counts the timer down and fails the game when it runs out. A subclass reports its outcome
 * through InvokeSuccess, InvokeFailure or their delayed forms. Only the first outcome counts: it
 * raises the matching event and then the stop event, which destroys the object. Starting or
 * stopping the timer also turns input on or off.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Core.MiniGame
{
    [RequireComponent(typeof(BoolController)), RequireComponent(typeof(Canvas))]
    public class MiniGame : MonoBehaviour
    {
        public Sprite Icon;
        public UnityEvent OnMiniGameStart = new UnityEvent();
        public UnityEvent OnMiniGameNextStep = new UnityEvent();
        public UnityEvent<int> OnMiniGameStop = new UnityEvent<int>();
        public UnityEvent<int> OnMiniGameSuccess = new UnityEvent<int>();
        public UnityEvent OnMiniGameFailure = new UnityEvent();
        public float Timer = 5;
        /// <summary>
        /// Example: with Timer at 5 and 2 seconds left, ElapsedTime is 3, Progress is 0.6 and
        /// ProgressCountdown is 0.4.
        /// </summary>
        public float ElapsedTime { get { return Timer - _timerCounter; } }
        public float RemainingTime { get { return _timerCounter; } }
        public float Progress { get { return ElapsedTime / Timer; } }
        public float ProgressCountdown { get { return _timerCounter / Timer; } }
        public bool isRunning { get { return _timerRunning; } }
        public int inputIndex { get; private set; }
        public virtual int inputToOutputCount { get => -1; }

        /// <summary> For minigames that involve inputs </summary>
        public BoolController receiveInputController { get => GetComponent<BoolController>(); }
        private Canvas canvas;
        private bool _timerRunning;
        private float _timerCounter;
        private bool _hasResult = false;

        public void SetReceiveInput(bool value)
        {
            if (value)
            {
                receiveInputController.SetSameNormal();
            }
            else
            {
                receiveInputController.SetSameAlwaysFalse();
            }
        }

        public void SetInputIndex(int inputIndex)
        { this.inputIndex = inputIndex; }

        /// <summary>
        /// Integer division groups consecutive outputs under one input. With 3 outputs per input,
        /// output 7 maps to input 2. The result is 0 when inputToOutputCount is 0 or less, as with
        /// the base value of -1.
        /// </summary>
        public int GetInputFromOutput(int outputIndex)
        {
            if (inputToOutputCount <= 0) { return 0; }
            return outputIndex / inputToOutputCount;
        }

        /// <summary>
        /// This is the inverse of GetInputFromOutput: with 3 outputs per input, input 2 yields
        /// outputs 6, 7 and 8. It returns null, not an empty list, when the mapping is off.
        /// </summary>
        public List<int> GetOutputsFromInput(int inputIndex)
        {
            if (inputToOutputCount <= 0) { return null; }
            List<int> output = new List<int>();
            for (int i = 0; i < inputToOutputCount; i++)
            {
                output.Add(inputIndex * inputToOutputCount + i);
            }
            return output;
        }

        private void Awake()
        {
            canvas = GetComponent<Canvas>();
            OnMiniGameStart.AddListener(() => SingletonSO<GlobalRef>.I.isMiniGameActive.Value = true);
            // A negative index marks failure, since InvokeFailure passes -1, and selects the fail
            // sound. In either case the flag is cleared and the mini-game object is destroyed.
            OnMiniGameStop.AddListener((index) =>
            {
                if (index < 0) { SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.UI.Fail); }
                else { SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.UI.Success); }
                SingletonSO<GlobalRef>.I.isMiniGameActive.Value = false;
                Destroy(gameObject);
            });
        }

        private void Start()
        {
            canvas.worldCamera = SingletonSO<GlobalRef>.I.uiCamera;
            _hasResult = false;
            OnMiniGameStart.Invoke();
            StartTimer();
            Play();
        }

        private void HandleTimer()
        {
            // The countdown is frozen in endless mode when the mini-game timer is disabled, while
            // the timer is stopped, and while the cooking manager's retry flag is set. Otherwise
            // it drains at the restaurant's time scale.
            if (SingletonSO<GlobalRef>.I.isEndless.Value && !SingletonSO<EndlessSettings>.I.enableMinigameTimer.Value)
            { return; }
            if (!_timerRunning) { return; }
            if (SingletonMB<CookingManager>.I.retryMiniGame) { return; }
            _timerCounter -= Time.deltaTime * SingletonMB<RestaurantManager>.I.GetTimeScale();
            if (_timerCounter <= 0)
            {
                StopTimer();
                InvokeFailure();
            }
        }
        protected virtual void Update()
        {
            HandleTimer();
        }

        protected virtual void Play()
        {
        }

        public void DelayInvokeSuccess(int index = 0, float delay = 0.3f)
        {
            // The timer stops at once, so it cannot fire a failure during the delay. The result
            // arrives after the wait and is still subject to the single-result guard.
            IEnumerator DelayInvoke()
            {
                StopTimer();
                yield return new WaitForSeconds(delay);
                InvokeSuccess(index);
            }
            StartCoroutine(DelayInvoke());
        }

        public void DelayInvokeFailure(float delay = 0.3f)
        {
            IEnumerator DelayInvoke()
            {
                StopTimer();
                yield return new WaitForSeconds(delay);
                InvokeFailure();
            }
            StartCoroutine(DelayInvoke());
        }

        public void InvokeSuccess(int index = 0)
        {
            // Only the first result counts, so later success or failure calls, including a timer
            // expiry, are ignored.
            if (_hasResult) { return; }
            _hasResult = true;
            OnMiniGameSuccess.Invoke(index);
            OnMiniGameStop.Invoke(index);
        }

        public void InvokeFailure()
        {
            if (_hasResult) { return; }
            _hasResult = true;
            OnMiniGameFailure.Invoke();
            OnMiniGameStop.Invoke(-1);

        }

        public void StartTimer()
        {
            _timerCounter = Timer;
            ContinueTimer();
        }
        public void ContinueTimer()
        {
            _timerRunning = true;
            SetReceiveInput(true);
        }
        public void StopTimer()
        {
            _timerRunning = false;
            SetReceiveInput(false);
        }
    }
}
