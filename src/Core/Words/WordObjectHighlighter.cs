/*
 * Drives the on-screen look and sound of one WordObject as its match state changes.
 * HandleStateChanged is the single entry point: it is subscribed to the word's state event while
 * enabled, and it is also run on Tab press or release and from UpdateText. Each run fades, scales
 * and shakes the text, recolours it, and fires the typing, error or completion events. Awake wires
 * those events to FMOD sound effects. lastPosition carries the matched input length between runs,
 * so the typing and completion sounds play only when the input grows.
 */
using DG.Tweening;
using FMODUnity;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Core.Words
{
    [RequireComponent(typeof(WordObject))]
    public class WordObjectHighlighter : MonoBehaviour
    {
        public WordObject wordObject;
        public TMPro.TMP_Text textObject;
        public TMPro.TMP_Text displayTextObject;
        public Canvas canvas;
        public CanvasGroup canvasGroup;

        private Tween scaleTween;
        private Tween fadeTween;
        private Tween shakeTween;

        /// <summary>
        /// dim is the alpha target for words that are not active (others matched, disabled or
        /// completed), and scale is the enlargement while this word is being matched or mistyped.
        /// </summary>
        public float dim = 0.3f;
        public float scale = 1.5f;

        /// <summary>
        /// Matched input length seen at the previous HandleStateChanged run, compared with the
        /// current length to tell new keystrokes from repeated refreshes such as Tab presses.
        /// </summary>
        private int lastPosition;

        public UnityEvent onWordTyping = new UnityEvent();
        public UnityEvent onWordError = new UnityEvent();
        public UnityEvent onWordComplete = new UnityEvent();

        public EventReference sfxWordTyping;
        public EventReference sfxWordError;
        public EventReference sfxWordComplete;

        private void Awake()
        {
            onWordTyping.AddListener(() => SingletonSO<AudioManager2>.I.PlaySFX(sfxWordTyping));
            onWordError.AddListener(
                () => SingletonSO<AudioManager2>.I.PlaySFX(sfxWordError));
            onWordComplete.AddListener(
                () => SingletonSO<AudioManager2>.I.PlaySFX(sfxWordComplete));
        }

        void OnEnable()
        {
            wordObject.OnStateChanged.AddListener(HandleStateChanged);
            // Applies the current state at once, because the listener only catches changes made
            // after this point.
            HandleStateChanged(wordObject.State);
        }

        void OnDisable()
        {
            wordObject.OnStateChanged.RemoveListener(HandleStateChanged);
        }

        void Update()
        {
            // Both press and release trigger a refresh, so the two-line view below appears only
            // while Tab is held.
            if (Keyboard.current.tabKey.wasPressedThisFrame ||
                Keyboard.current.tabKey.wasReleasedThisFrame)
            {
                HandleStateChanged(wordObject.State);
            }
        }

        void OnDestroy()
        {
            // Tweens are also linked to the canvas group's GameObject, and killing them here stops
            // them when this component alone is destroyed.
            fadeTween?.Kill();
            scaleTween?.Kill();
            shakeTween?.Kill();
        }

        #region Word Edit Text
        public static string WrapColor(string value, Color color)
        {
            // Empty input gives empty output rather than an empty tag pair; for example,
            // WrapColor("ab", red) gives <color=#FF0000>ab</color>.
            if (value == "")
                return "";

            return $"<color=#{ColorUtility.ToHtmlStringRGB(color)}>{value}</color>";
        }
        #endregion

        public void UpdateText()
        {
            HandleStateChanged(wordObject.State);
        }
        public void HandleStateChanged(WordObject.WordObjectState state)
        {
            // Skips the work when the component is destroyed or disabled, or while
            // QuitUtil.isDestroying is set, since the state event or Update can still call in at
            // such times.
            if (!this || !isActiveAndEnabled || QuitUtil.isDestroying)
                return;

            WordMatch.WordMatchBase word = wordObject.Word;
            WordMatch.MatchResult result = wordObject.MatchedResult;

            if (state is WordObject.WordObjectState.OthersMatched
                     or WordObject.WordObjectState.Disabled or WordObject.WordObjectState.Completed)
            {
                // Each tween is killed before a new one starts, so two fades never run against the
                // same canvas group; both take 0.3 seconds.
                fadeTween?.Kill();
                fadeTween = canvasGroup.DOFade(dim, 0.3f)
                                       .SetLink(canvasGroup.gameObject);
            } else
            {
                fadeTween?.Kill();
                fadeTween = canvasGroup.DOFade(1, 0.3f)
                                       .SetLink(canvasGroup.gameObject);
            }

            if (state is WordObject.WordObjectState.Matched
                     or WordObject.WordObjectState.Unmatched)
            {
                scaleTween?.Kill();
                scaleTween = canvasGroup.transform.DOScale(scale, 0.3f)
                                        .SetLink(canvasGroup.gameObject);

                // A higher sorting order draws the active word above its neighbours while it is
                // enlarged.
                canvas.sortingOrder = 1;
            } else
            {
                scaleTween?.Kill();
                scaleTween = canvasGroup.transform.DOScale(1, 0.3f)
                                        .SetLink(canvasGroup.gameObject);

                canvas.sortingOrder = 0;
            }

            if (state is WordObject.WordObjectState.Unmatched)
            {
                // Kill(true) completes the previous shake first, putting the text back at its
                // start position, so repeated errors do not leave it offset.
                shakeTween?.Kill(true);
                // Shake lasts 0.3 seconds with strength 20, vibrato 20 and randomness 0.
                shakeTween = canvasGroup.transform.DOShakePosition(0.3f, 20f, 20, 0f)
                                        .SetLink(canvasGroup.gameObject);
            }

            bool shouldChangeText = state is WordObject.WordObjectState.Matched
                                             or WordObject.WordObjectState.Unmatched
                                             or WordObject.WordObjectState.Completed;

            if (shouldChangeText)
            {
                // Matched and Completed show the next character plain, and only Unmatched marks it
                // with the error colour.
                bool wordCompleted = state is not WordObject.WordObjectState.Unmatched;

                #region Secondary Text

                // Example: in the Unmatched state with matched "ca" and unmatched "t", the result
                // is a highlighted "ca", an error-coloured "t" and an empty remainder.
                string matched = result.matchedSecondaryText;
                string current = result.unmatchedSecondaryText.Length > 0
                                     ? result.unmatchedSecondaryText[0].ToString()
                                     : "";
                string after = result.unmatchedSecondaryText.Length > 0
                                   ? result.unmatchedSecondaryText.Substring(1)
                                   : "";

                string newText = "";
                newText += WrapColor(matched,
                                     SingletonSO<GlobalRef>.I.highlightColor);

                if (wordCompleted)
                    newText += current;
                else
                    newText += WrapColor(current,
                                         SingletonSO<GlobalRef>.I.errorColor);

                newText += after;

                #endregion
                // Secondary text fills the main field, and the same split is then repeated for the
                // primary text in the display field.
                textObject.text = newText;


                #region Primary Text

                matched = result.matchedPrimaryText;
                current = result.unmatchedPrimaryText.Length > 0
                              ? result.unmatchedPrimaryText[0].ToString()
                              : "";
                after = result.unmatchedPrimaryText.Length > 0
                            ? result.unmatchedPrimaryText.Substring(1)
                            : "";

                newText = "";
                newText += WrapColor(matched,
                                     SingletonSO<GlobalRef>.I.highlightColor);

                if (wordCompleted)
                    newText += current;
                else
                    newText += WrapColor(current,
                                         SingletonSO<GlobalRef>.I.errorColor);

                newText += after;
                #endregion
                displayTextObject.text = newText;
                // The display line is shown only when the matched primary and secondary parts
                // differ.
                if (result.matchedPrimaryText != result.matchedSecondaryText)
                {
                    displayTextObject.gameObject.SetActive(true);
                } else
                {
                    displayTextObject.gameObject.SetActive(false);
                }
            } else if (word.primaryText != word.secondaryText &&
                       (wordObject.AlwaysShowDisplay ||
                        Keyboard.current.tabKey.isPressed))
            {
                // Outside matching, both texts are shown when they differ and either the word
                // always shows its display or Tab is held.
                displayTextObject.gameObject.SetActive(true);
                displayTextObject.text = wordObject.Word.primaryText;
                textObject.text = wordObject.Word.secondaryText;
            } else
            {
                // Otherwise only the primary text appears, in the main field.
                displayTextObject.gameObject.SetActive(false);
                textObject.text = word.primaryText;
            }

            // Fires on each run in the Unmatched state, without the length check used for the
            // other two events.
            if (state is WordObject.WordObjectState.Unmatched)
                onWordError.Invoke();

            if (state is WordObject.WordObjectState.Matched)
            {
                // Example: with lastPosition 2 and a matched input of length 3, the typing event
                // fires, while a refresh at length 3 fires nothing.
                if (wordObject.MatchedInput.Length > lastPosition)
                    onWordTyping.Invoke();

            } else if (state is WordObject.WordObjectState.Completed)
            {
                if (wordObject.MatchedInput.Length > lastPosition)
                    onWordComplete.Invoke();
            }

            // Stored after the checks so the next run compares against this length; it also drops
            // when the input shrinks, so later growth triggers the events again.
            lastPosition = wordObject.MatchedInput.Length;
        }
    }
}
