/*
 * A sauce-drawing minigame: the bowl shows the input's variant, and a random path through a few of
 * six points is revealed as sauce segments. Each button stands for a point. Pressing the points in
 * path order, from either end, fills the segment between the previous point and the current one.
 * The game succeeds when a segment transition completes after every point has been reached.
 */
using DG.Tweening;
using MB_Scripts;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Core.MiniGame
{
    public class MiniGameDonburi : MiniGame
    {
        [SerializeField] private SpriteState donburi;
        [SerializeField] private ButtonKeyObject[] actionButtons;
        [SerializeField] private Transform sauceParent;
        [SerializeField] private int sauceCount;

        /// <summary>
        /// _sequence lists the point indices in path order, and _sprites holds one segment per
        /// consecutive pair, in the same order.
        /// </summary>
        private int[] _sequence;
        private int _currentIndex;
        private bool _isReverse;

        private List<SpriteStateTransition> _sprites = new List<SpriteStateTransition>();


        public override int inputToOutputCount => 1;

        protected override void Play()
        {
            base.Play();
            _currentIndex = 0;
            donburi.State = inputIndex;

            SetupButtons();
            CreateTrack();
            UpdateButtonsState();
        }

        private void SetupButtons()
        {
            for (int i = 0; i < actionButtons.Length; i++)
            {
                // Copies the loop variable so that each listener keeps its own button index.
                int index = i;

                actionButtons[i].OnKeyPressed.AddListener(() =>
                {
                    SpreadSauce(index);
                });
            }
        }

        private void UpdateButtonsState()
        {
            // After the path is finished the index passes the end, and the buttons are left as
            // they were.
            if (_currentIndex < 0 || _currentIndex >= _sequence.Length) { return; }

            for (int i = 0;i < actionButtons.Length; i++)
            {
                if (_currentIndex > 0)
                {
                    // Only the point pressed last is disabled, so the same point cannot be pressed
                    // twice in a row.
                    actionButtons[i].SetReceiveInput(_sequence[_currentIndex - 1] != i);
                }
                else
                {
                    actionButtons[i].SetReceiveInput(true);
                }
            }
        }

        private void CreateTrack()
        {
            List<int> range = new List<int> { 0, 1, 2, 3, 4, 5 };
            range.Shuffle();
            // Takes sauceCount + 1 distinct points out of six, giving sauceCount segments.
            _sequence = range.Take(sauceCount + 1).ToArray();

            for (int i = 0; i < _sequence.Length - 1; i++)
            {
                // Children are named by their two 1-based points, e.g. points 3 then 0 look up
                // "41".
                string findChildName = $"{_sequence[i] + 1}{_sequence[i + 1] + 1}";

                var sauce = sauceParent.RecursiveFindChild(findChildName).GetComponent<SpriteStateTransition>();
                // Fill 1 is used when the path runs from a higher point to a lower one, and fill 0
                // otherwise.
                int fillIndex = (_sequence[i] > _sequence[i + 1]) ? 1 : 0;

                sauce.SetFill(fillIndex);
                sauce.State = 1;
                sauce.onTransitionComplete.AddListener(OnTransitionComplete);

                _sprites.Add(sauce);
            }
        }

        private void SpreadSauce(int index)
        {
            if (!isRunning) return;

            // Pressing the far end first flips the path and segment list, so the track can be
            // drawn from either end.
            if (_currentIndex == 0 && _sequence.Last() == index)
            {
                _sequence = _sequence.Reverse().ToArray();
                _sprites.Reverse();
                _isReverse = true;
            }

            // A press that does not match the next point is ignored rather than failing.
            if (index == _sequence[_currentIndex])
            {
                // The first correct press only sets the start point; each later press fills the
                // segment leading to it.
                if (_currentIndex > 0)
                {
                    if (_isReverse)
                        _sprites[_currentIndex - 1].Reverse();
                    _sprites[_currentIndex - 1].State++;
                }
                _currentIndex++;
            }

            UpdateButtonsState();
        }

        private void OnTransitionComplete()
        {
            // Success needs every point reached, i.e. one more than the number of segments.
            if(_currentIndex >= _sprites.Count + 1)
                DelayInvokeSuccess(inputIndex, 0.3f);
        }

        private void OnDestroy()
        {
            foreach (Transform sauce in sauceParent)
                sauce.GetComponent<SpriteStateTransition>().Kill();
        }
    }
}
