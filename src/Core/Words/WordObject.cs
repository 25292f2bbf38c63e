using System;
using System.Linq;
using System.Threading;
using Core.Words.Generator;
using Cysharp.Threading.Tasks;
using Language;
using RS.Util;
using UnityEngine;
using UnityEngine.Events;
using WordMatch;

namespace Core.Words
{
    /// <summary>
    /// A word the player types. WordTracker hands it the typed text while it receives input; once
    /// typed through it completes, waits for its complete check and takes a new word from its
    /// generator.
    /// </summary>
    [RequireComponent(typeof(BoolController))]
    public class WordObject : MonoBehaviour
    {
        public enum WordObjectState
        {
            /// <summary>
            /// Takes input, nothing is typed.
            /// </summary>
            Idle,
            /// <summary>
            /// The typed text starts this word.
            /// </summary>
            Matched,
            /// <summary>
            /// This word was being typed and the last key was wrong, so the typing starts over.
            /// </summary>
            Unmatched,
            /// <summary>
            /// Another word is being typed.
            /// </summary>
            OthersMatched,
            /// <summary>
            /// Takes no input.
            /// </summary>
            Disabled,
            /// <summary>
            /// Typed through, waiting for the complete check.
            /// </summary>
            Completed
        }

        public UnityEvent<WordObjectState> OnStateChanged = new UnityEvent<WordObjectState>();
        public UnityEvent OnWordImmediateCompleted = new UnityEvent();
        public UnityEvent OnWordCompleted = new UnityEvent();

        private WordMatchBase _word = WordMatchNever.Default;
        private ITextGenerator _textGenerator;
        private Func<CancellationToken, UniTask> _completeCheck;
        private bool _receiveInput = true;
        private bool _completing;
        private bool _mistyped;
        private bool _changed;

        public WordObjectState State { get; private set; }
        public MatchResult MatchedResult { get; private set; }
        public string MatchedInput { get; private set; } = "";
        public bool AlwaysShowDisplay => _textGenerator != null && _textGenerator.AlwaysShowDisplay;
        public BoolController receiveInputController => GetComponent<BoolController>();

        /// <summary>
        /// Input is taken while this and the controller's value are both true.
        /// </summary>
        public bool ReceiveInput
        {
            get => _receiveInput;
            set
            {
                _receiveInput = value;
                OnReceiveInputChanged(value);
            }
        }

        internal bool IsReceivingInput => _receiveInput && receiveInputController.value && !_completing;

        /// <summary>
        /// Setting a word drops what was typed of the old one.
        /// </summary>
        public WordMatchBase Word
        {
            get => _word;
            set
            {
                _word = value;
                SetInput("");
                _changed = true;
                SingletonMB<WordTracker>.EI?.UpdateStates();
            }
        }

        /// <summary>
        /// Generates the first word at once.
        /// </summary>
        public ITextGenerator TextGenerator
        {
            get => _textGenerator;
            set
            {
                _textGenerator = value;
                Word = GenerateWord();
            }
        }

        public void SetConstantText(string text)
        {
            TextGenerator = new ConstantTextGenerator { Text = text };
        }

        /// <summary>
        /// The check runs after each completion, with a token cancelled when this object is
        /// destroyed; OnWordCompleted waits for it.
        /// </summary>
        public void SetCompleteCheck(Func<CancellationToken, UniTask> completeCheck)
        {
            _completeCheck = completeCheck;
        }

        void OnEnable()
        {
            receiveInputController.onValueChanged.AddListener(OnReceiveInputChanged);
            SingletonMB<WordTracker>.I.Register(this);
        }

        void OnDisable()
        {
            receiveInputController.onValueChanged.RemoveListener(OnReceiveInputChanged);
            SetInput("");
            SingletonMB<WordTracker>.EI?.Unregister(this);
        }

        void OnReceiveInputChanged(bool value)
        {
            if (!value)
            {
                SetInput("");
            }
            SingletonMB<WordTracker>.EI?.UpdateStates();
        }

        /// <summary>
        /// A generator that isn't already preprocessed gets its word preprocessed for the current
        /// language (romaji readings for Japanese, letters without accents for French, ...). A word
        /// that takes the same keys as another shown word is drawn again, a few times at most.
        /// </summary>
        WordMatchBase GenerateWord()
        {
            WordMatchBase word;
            int draws = 0;
            do
            {
                word = _textGenerator.Generate();
                word = _textGenerator.AlreadyPreprocessed ? word : word.PreProcessWordMatch();
            }
            while (++draws < 10 && TakesSameKeys(word));
            return word;
        }

        /// <summary>
        /// Whether another word, shown or still hidden (a customer's before it sits down), is the
        /// same as this one, starts with it or is its start: typing would only ever reach one of them.
        /// </summary>
        bool TakesSameKeys(WordMatchBase word)
        {
            return FindObjectsOfType<WordObject>(true).Any(other => other != this && other._word.secondaryText.Length > 0
                && other._word.isPartialMatch(word.secondaryText, false) && word.isPartialMatch(other._word.secondaryText, false));
        }

        /// <summary>
        /// Called by WordTracker with the typed text this word matches ("" when it matches none);
        /// mistyped marks the key that ended this word's typing.
        /// </summary>
        internal void SetInput(string input, bool caseSensitive = true, bool mistyped = false)
        {
            _changed |= input != MatchedInput || mistyped;
            _mistyped = mistyped;
            MatchedInput = input;
            MatchedResult = _word.match(input, caseSensitive);
        }

        /// <summary>
        /// OnStateChanged is raised on every change of state or typed text, so a highlighter can
        /// redraw each key.
        /// </summary>
        internal void UpdateState(bool othersMatched)
        {
            var state = _completing ? WordObjectState.Completed
                : !IsReceivingInput ? WordObjectState.Disabled
                : MatchedInput.Length > 0 ? WordObjectState.Matched
                : _mistyped ? WordObjectState.Unmatched
                : othersMatched ? WordObjectState.OthersMatched
                : WordObjectState.Idle;
            if (state == State && !_changed) return;
            State = state;
            _changed = false;
            OnStateChanged.Invoke(state);
        }

        internal void Complete()
        {
            CompleteAsync().Forget();
        }

        async UniTask CompleteAsync()
        {
            _completing = true;
            SingletonMB<WordTracker>.I.UpdateStates();
            OnWordImmediateCompleted.Invoke();
            EventBus<WordTypedEvent>.Raise(new WordTypedEvent { Word = this });
            if (_completeCheck != null)
            {
                try
                {
                    await _completeCheck(this.GetCancellationTokenOnDestroy());
                }
                catch (OperationCanceledException) when (this != null)
                {
                    // The check was called off (the chef's tasks were dropped): the same word can
                    // be typed again.
                    _completing = false;
                    Word = _word;
                    return;
                }
            }
            if (this == null) return;
            _completing = false;
            OnWordCompleted.Invoke();
            Word = _textGenerator != null ? GenerateWord() : _word;
        }
    }
}
