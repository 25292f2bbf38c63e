using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using WordMatch;

namespace Core.Words
{
    /// <summary>
    /// The input dispatcher: hands each character typed on the keyboard to the word objects that
    /// take input. The typed text goes to every word it starts; a key that starts none is wrong,
    /// and the typing starts over. The first word typed through completes.
    /// </summary>
    public class WordTracker : SingletonMB<WordTracker>
    {
        /// <summary>
        /// Raised for each key that no word takes.
        /// </summary>
        public UnityEvent OnBash = new UnityEvent();

        /// <summary>
        /// While on, GlobalRef.accuracy is kept at correct keys over all keys typed.
        /// </summary>
        public bool EnableAccuracyTracking;

        private readonly List<WordObject> _wordObjects = new List<WordObject>();
        private string _input = "";
        private int _correctCount;
        private int _typedCount;

        void OnEnable()
        {
            Keyboard.current.onTextInput += HandleTextInput;
        }

        void OnDisable()
        {
            Keyboard.current.onTextInput -= HandleTextInput;
        }

        public void Register(WordObject wordObject)
        {
            _wordObjects.Add(wordObject);
            UpdateStates();
        }

        public void Unregister(WordObject wordObject)
        {
            _wordObjects.Remove(wordObject);
            UpdateStates();
        }

        public void ResetTrackStat()
        {
            _correctCount = 0;
            _typedCount = 0;
            SingletonSO<GlobalRef>.I.accuracy.Value = 0;
        }

        /// <summary>
        /// Backspace takes back the last key; other control characters (Tab, Enter) are no typing.
        /// </summary>
        void HandleTextInput(char character)
        {
            if (character == '\b')
            {
                if (_input.Length > 0)
                {
                    Dispatch(_input.Substring(0, _input.Length - 1));
                }
                return;
            }
            if (char.IsControl(character)) return;

            bool taken = Dispatch(_input + character);
            if (EnableAccuracyTracking)
            {
                _typedCount++;
                if (taken) _correctCount++;
                SingletonSO<GlobalRef>.I.accuracy.Value = (float)_correctCount / _typedCount;
            }
            if (!taken)
            {
                OnBash.Invoke();
            }
        }

        /// <summary>
        /// Gives the input to the words it starts or spells, or, when it fits none, resets the
        /// typing and marks the words that were being typed as mistyped. Returns whether any word
        /// took it.
        /// </summary>
        bool Dispatch(string input)
        {
            bool caseSensitive = SingletonSO<SettingManager>.I.enableCaseSensitive.Value;
            var statuses = _wordObjects.Where(wordObject => wordObject.IsReceivingInput)
                .ToDictionary(wordObject => wordObject, wordObject => wordObject.Word.match(input, caseSensitive).status);
            var takers = statuses.Keys
                .Where(wordObject => statuses[wordObject] is MatchResultStatus.Partial or MatchResultStatus.Exact).ToList();
            _input = takers.Count > 0 ? input : "";
            foreach (var wordObject in statuses.Keys)
            {
                bool mistyped = takers.Count == 0 && wordObject.MatchedInput.Length > 0;
                wordObject.SetInput(takers.Contains(wordObject) ? _input : "", caseSensitive, mistyped);
            }

            var completed = takers.FirstOrDefault(wordObject => _input.Length > 0 && statuses[wordObject] == MatchResultStatus.Exact);
            if (completed != null)
            {
                _input = "";
                foreach (var wordObject in takers.Where(wordObject => wordObject != completed))
                {
                    wordObject.SetInput("");
                }
                completed.Complete();
            }
            else
            {
                UpdateStates();
            }
            return takers.Count > 0;
        }

        /// <summary>
        /// Refreshes every word's state; the typing is over once no word that takes input holds it.
        /// </summary>
        public void UpdateStates()
        {
            if (!_wordObjects.Any(wordObject => wordObject.IsReceivingInput && wordObject.MatchedInput.Length > 0))
            {
                _input = "";
            }
            foreach (var wordObject in _wordObjects.ToList())
            {
                wordObject.UpdateState(_input.Length > 0);
            }
        }
    }
}
