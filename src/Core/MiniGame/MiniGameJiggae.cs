/*
 * Runs an ingredient carousel. Right and left rotate the displayed ingredients, and down drops the
 * centred ingredient into the bowl. The first two order slots are fixed to the input and sauce
 * states, and the remaining slots are filled with states 3 to 5 in random order. Each display
 * sprite has a position offset in _displayOrder, and UpdateDisplay reads that offset relative to
 * _ingredientIndex to choose the sprite's state from _ingredientIndexes. A correct drop marks its
 * order slot as done and removes the ingredient from the carousel, a wrong drop fails the game,
 * and success follows once every slot is done. _puttingDown blocks rotation while a drop is in
 * progress.
 */
using System;
using DG.Tweening;
using MB_Scripts;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Core.MiniGame
{
    public class MiniGameJiggae : MiniGame
    {
        [SerializeField] private SpriteState[] orderIngredients;
        [SerializeField] private SpriteState[] ingredientDisplay;
        [SerializeField] private SpriteState bowl;
        [SerializeField] private ButtonKeyObject rightButton;
        [SerializeField] private ButtonKeyObject leftButton;
        [SerializeField] private ButtonKeyObject downButton;
        [SerializeField] private int sauceIndex;
        [SerializeField] private bool randomize;

        /// <summary>
        /// Ingredient states still available, in carousel order; an entry is removed when it is put
        /// down correctly.
        /// </summary>
        private List<int> _ingredientIndexes;
        /// <summary>
        /// Position of each display sprite relative to the centre: 0 is centred, negative values
        /// are to the left, and ±2 is the outer slot.
        /// </summary>
        private readonly Dictionary<SpriteState, int> _displayOrder = new();
        /// <summary>
        /// Index into _ingredientIndexes of the ingredient shown at offset 0.
        /// </summary>
        private int _ingredientIndex;
        private bool _puttingDown;

        public override int inputToOutputCount
        {
            get { return 1; }
        }
        
        protected override void Play()
        {
            base.Play();
            
            InitializeMiniGameJiggae();
        }
        
        private void InitializeMiniGameJiggae()
        {
            rightButton.OnKeyReleased.AddListener(NextIngredient);
            leftButton.OnKeyReleased.AddListener(PrevIngredient);
            downButton.OnKeyReleased.AddListener(PutIngredient);
            
            int[] fixedIngredients = { inputIndex, sauceIndex };
            // Range(3, 3) gives 3, 4 and 5, so orderIngredients can hold at most five slots: two
            // fixed and three random.
            List<int> randomIngredients = Enumerable.Range(3, 3).ToList();
            randomIngredients.Shuffle();

            for (int i = 0; i < orderIngredients.Length; i++)
            {
                orderIngredients[i].State = i < fixedIngredients.Length ? fixedIngredients[i] : randomIngredients[i - fixedIngredients.Length];
            }

            for (var i = 0; i < ingredientDisplay.Length; i++)
            {
                // Offsets start at -1, so four sprites get -1, 0, 1 and 2.
                _displayOrder.Add(ingredientDisplay[i], i-1);
            }

            // Leaves out the final state; for example, StateCount 7 gives states 0 to 5.
            List<int> displayIndexes = Enumerable.Range(0, ingredientDisplay[0].StateCount - 1).ToList();

            if (randomize)
            {
                displayIndexes.Shuffle();
            }

            _ingredientIndexes = displayIndexes;

            UpdateDisplay();
        }

        private void NextIngredient()
        {
            if(_puttingDown) return;
            
            _ingredientIndex++;

            // Wraps from the end of the list back to the first ingredient.
            if (_ingredientIndex >= _ingredientIndexes.Count)
            {
                _ingredientIndex = 0;
            }

            MoveIngredient(false);
        }

        private void PrevIngredient()
        {
            if(_puttingDown) return;
            
            _ingredientIndex--;

            if (_ingredientIndex < 0)
            {
                _ingredientIndex = _ingredientIndexes.Count - 1;
            }

            MoveIngredient(true);
        }

        /// <summary>
        /// Shifts every sprite by one offset. A sprite whose new offset would go past ±2 is first
        /// flipped to the other end. For example, moving +1 from 2 starts at -2 and ends at -1, so
        /// the outer sprite reappears on the far side.
        /// </summary>
        private void MoveIngredient(bool rightDirection)
        {
            var move = rightDirection ? 1 : -1;
            
            foreach (var pair in _displayOrder)
            {
                var from = pair.Value;
                if (Mathf.Abs(from + move) > 2)
                {
                    from *= -1;
                }
                
                var to = from + move;
                Move(pair.Key, from, to);
            }
        }

        private void Move(SpriteState sprite, int from, int to)
        {
            sprite.gameObject.SetActive(true);
            
            sprite.image.DOFade(1, 0.05f).SetLink(sprite.gameObject);
            var rt = (RectTransform)sprite.transform;
            const float distance = 225;
            const float scale = 190;
            
            // The centred sprite gets full height and full alpha; every other sprite is 40 shorter
            // and fades to 0.6.
            rt.DOSizeDelta(to == 0 ? new Vector2(scale, 0) : new Vector2(scale, -40), 0.2f).SetLink(sprite.gameObject);
            sprite.image.DOFade(to == 0 ? 1 : 0.6f, 0.2f).SetLink(sprite.gameObject);
            
            // Slides from distance*from to distance*to; for example, going from -1 to 0 moves x
            // from -225 to 0.
            rt.DOLocalMoveX(distance * to, 0.2f).From(distance * from, true)
                .OnStart(() =>
                {
                    sprite.name = $"{from} -> {to}";
                    // The offset is stored when the tween starts, so UpdateDisplay reassigns every
                    // state from the new positions straight away.
                    _displayOrder[sprite] = to;
                    UpdateDisplay();
                }).SetLink(sprite.gameObject);
        }

        private void UpdateDisplay()
        {
            foreach (var pair in _displayOrder)
            {
                var displayIndex = _ingredientIndex + pair.Value;

                // Indexes past the end wrap to the start, e.g. 6 with 5 items gives 1.
                if (displayIndex >= _ingredientIndexes.Count)
                {
                    displayIndex %= _ingredientIndexes.Count;
                }else if (displayIndex < 0)
                {
                    // Negative offsets count back from the end, e.g. -1 with 5 items gives 4 and
                    // -2 with 1 item gives 0.
                    displayIndex = (displayIndex % _ingredientIndexes.Count + _ingredientIndexes.Count) % _ingredientIndexes.Count;
                }

                // Worked example: with _ingredientIndex 3, five items and offset 2, displayIndex 5
                // wraps to 0.
                var state = _ingredientIndexes[displayIndex];
                pair.Key.State = state;
            }
        }

        private void PutIngredient()
        {
            _puttingDown = true;
            
            // First throws if no sprite has the offset, so the display needs sprites at offsets 0,
            // 1 and ±2.
            SpriteState mid = _displayOrder.First(pair => pair.Value == 0).Key;
            SpriteState next = _displayOrder.First(pair => pair.Value == 1).Key;
            SpriteState extra = _displayOrder.First(pair => pair.Value is 2 or -2).Key;

            // A copy of the centred sprite drops down while the original is hidden.
            var puttingObject = Instantiate(mid.gameObject, mid.transform.parent);
            var rt = puttingObject.transform as RectTransform;
            var puttingSprite = puttingObject.GetComponent<SpriteState>();
            
            // Hiding the down button's parent prevents a second drop from starting during this
            // one.
            downButton.transform.parent.gameObject.SetActive(false);
            mid.gameObject.SetActive(false);
            rt.DOAnchorPosY(-120, 0.2f)
                .OnComplete(() =>
                {
                    Destroy(puttingObject);
                    downButton.transform.parent.gameObject.SetActive(true);
                    
                    // Checks the centred ingredient against the order slots; the sauce also marks
                    // the bowl.
                    var putIngredient = CheckIngredient(_ingredientIndexes[_ingredientIndex]);

                    if (!putIngredient)
                    {
                        puttingSprite.image.DOFade(0, 0.2f).SetLink(puttingSprite.image.gameObject);
                        DelayInvokeFailure(0.75f);
                        return;
                    }

                    // For example, with five items and index 4, the list shrinks to four and the
                    // index wraps to 0.
                    _ingredientIndexes.RemoveAt(_ingredientIndex);

                    if (_ingredientIndex == _ingredientIndexes.Count)
                    {
                        _ingredientIndex = 0;
                    }

                    // After the fade, the hidden centre sprite is moved to offset 2, the next
                    // sprite slides to the centre, and the outer sprite slides in from 2 to 1;
                    // input is unblocked only after this.
                    async void ShiftDisplay()
                    {
                        await puttingSprite.image.DOFade(0, 0.2f).SetLink(puttingSprite.gameObject).AsyncWaitForCompletion();

                        _displayOrder[mid] = 2;
                        Move(next, 1, 0);
                        Move(extra, 2, 1);
                        _puttingDown = false;
                    }

                    ShiftDisplay();
                    
                    // Success is reported once every order slot has reached its last state.
                    if (CheckOrder())
                        DelayInvokeSuccess(inputIndex, 0.75f);
                }).SetEase(Ease.InQuad).SetLink(puttingObject);

            SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.Splash);
        }

        private bool CheckOrder()
        {
            // A slot counts as done when it is in its final state.
            return orderIngredients.All(x => x.State == x.StateCount - 1);
        }

        private bool CheckIngredient(int stateIndex)
        {
            // Takes the first order slot showing this state; if no slot shows it, the drop is
            // wrong.
            SpriteState found = orderIngredients.FirstOrDefault(x => x.State == stateIndex);

            if (!found) return false;

            if (stateIndex == sauceIndex)
            {
                bowl.SetLast();
            }

            found.SetLast();
            
            return true;
        }
    }
}
