/*
 * Runs a conveyor timing game in which visible items slide left in repeating DOTween steps. A grab
 * takes the item sitting within tolerance of local x = 0, counts it and shows the count.
 * StartMiniGame lays the items out and starts the loop, and each completed sequence calls
 * StartConveyor again to build the next step from whichever items are still visible. Items pushed
 * past x = -128 and grabbed items are hidden, and CheckEnd stops the game once none remain
 * visible. A grab pauses the conveyor for delay seconds, and the refill button comes back only
 * while presses remain.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using MB_Scripts;
using TMPro;
using UnityEngine;

namespace Core.MiniGame
{
    public class MiniGameRefiller : MonoBehaviour
    {
        [SerializeField] private ButtonKeyObject refillKeyButton;
        [SerializeField] private ButtonKeyObject stopKeyButton;
        [SerializeField] private TextMeshProUGUI amountText;
        [SerializeField] private RectTransform conveyorTransform;
        /// <summary>
        /// Number of grabs allowed per round; StartMiniGame copies it into _buttonPressed.
        /// </summary>
        [SerializeField] private int buttonPress = 3;
        [SerializeField] private float startDistance;
        /// <summary>
        /// Half-width of the grab window around local x = 0; an item counts only if its x lies in
        /// [-tolerance, tolerance].
        /// </summary>
        [SerializeField] private float tolerance;
        /// <summary>
        /// Passed as the duration in seconds of each one-step move, not as a velocity.
        /// </summary>
        [SerializeField] private float speed;
        [SerializeField] private float delay;
        [SerializeField] private float conveyorItemSpacing;
        
        private CanvasGroup _canvasGroup;
        private Sequence _sequence;
        private ConveyorItem[] _conveyorItems;
        private bool _miniGameStarted;
        private int _buttonPressed;
        private int _amount;

        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            // Collected once, so later rounds reuse these items by toggling their images rather
            // than creating new ones.
            _conveyorItems = conveyorTransform.GetComponentsInChildren<ConveyorItem>();
            _canvasGroup.alpha = 0;
        }

        public void SetSequencePlay(bool value)
        {
            // Does nothing outside a round. Inside a round, a false value resumes the sequence and
            // true pauses it.
            if (_miniGameStarted == false) return;
            if (value == false)
            {
                _sequence.Play();
            }
            else
            {
                _sequence.Pause();
            }
        }
        
        public void StartConveyor()
        {
            // A fresh sequence is built for each step; the previous one has finished by the time
            // its OnComplete calls back here.
            _sequence = DOTween.Sequence();
            _sequence.Pause();

            void NewSequence()
            {
                foreach (var cp in _conveyorItems)
                {
                    // Hidden items are left out, so the sequence moves only items still in play.
                    if (cp.Image.enabled == false) continue;
                    
                    RectTransform cpRect = (RectTransform)cp.transform;
                
                    // Each step moves an item one spacing to the left, and with snapping on,
                    // positions land on whole units.
                    float targetX = cpRect.localPosition.x - conveyorItemSpacing;
                    var moveTween = cpRect.DOLocalMoveX(targetX, speed, true);
                    moveTween.OnComplete(() =>
                    {
                        // An item that has travelled to -128 or beyond has left the conveyor
                        // without being caught, so it is hidden.
                        if (cpRect.localPosition.x <= -128)
                        {
                            cp.Image.enabled = false;
                            CheckEnd();
                        }
                    });

                    _sequence.Join(moveTween);
                }

            }

            NewSequence();
            
            // Chaining completion back to this method makes the conveyor loop step after step
            // until the sequence is killed.
            _sequence.OnComplete(StartConveyor);
            
            _sequence.Play();
        }

        public void StopConveyor()
        {
            // Counts down the presses left; PauseAndGrabItem reads this count to decide whether to
            // re-enable the refill button.
            _buttonPressed--;
            StartCoroutine(PauseAndGrabItem());
        }

        public void StartMiniGame()
        {
            _miniGameStarted = true;
            _amount = 0;
            _canvasGroup.alpha = 1;
            // Clears any sequence and pending grab coroutine from an earlier round before the
            // items are laid out again.
            _sequence.Kill();
            StopAllCoroutines();
            refillKeyButton.enabled = true;
            stopKeyButton.enabled = true;
            
            _buttonPressed = buttonPress;

            float distance = startDistance;

            for (var index = 0; index < _conveyorItems.Length; index++)
            {
                var item = _conveyorItems[index];
                RectTransform itemRect = (RectTransform)item.transform;
                item.Image.enabled = true;
                float width = itemRect.sizeDelta.x;

                // This is the integer overload, so the gap multiplier is 0, 1 or 2.
                float randomOffset = Random.Range(0, 3);
                
                // Example: with startDistance 100, width 50 and spacing 20, item 0 goes to x 100;
                // if its offset is 2, distance becomes 140 and item 1 goes to 140 + 50 = 190. The
                // first item always sits at startDistance.
                itemRect.localPosition = new Vector3(distance + width * index, 0);
                
                distance += randomOffset * conveyorItemSpacing;
            }
            
            StartConveyor();
        }

        public void StopMiniGame()
        {
            _miniGameStarted = false;
            _canvasGroup.alpha = 0;
            _sequence.Kill();
            refillKeyButton.enabled = false;
            stopKeyButton.enabled = false;
        }

        private IEnumerator PauseAndGrabItem()
        {
            _sequence.Pause();
            refillKeyButton.enabled = false;

            var item = GetItem();
            if (item)
            {
                item.Image.enabled = false;
                _amount++;
                amountText.text = $"{_amount}";
                CheckEnd();
            }
            
            yield return new WaitForSeconds(delay);
            // Re-enabled only while presses remain; at zero it stays off for the rest of the
            // round.
            refillKeyButton.enabled = _buttonPressed != 0;
            _sequence.Play();
        }

        private void CheckEnd()
        {
            // All returns true for an empty array, so a conveyor with no items ends the game on
            // the first check.
            if (_conveyorItems.All(x => !x.Image.enabled))
            {
                StopMiniGame();
            }
        }

        private ConveyorItem GetItem()
        {
            // Returns the first visible item inside the grab window in child order, or null if
            // none is there.
            return _conveyorItems.Select(item => new
                {
                    item,
                    position = item.transform.localPosition.x
                })
                .Where(a => a.item.Image.enabled && (a.position >= -tolerance) && (a.position <= tolerance))
                .Select(a => a.item)
                .FirstOrDefault();
        }
    }
}
