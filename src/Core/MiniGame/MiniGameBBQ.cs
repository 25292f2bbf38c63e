/*
 * Runs a plate-swapping mini-game: the player first removes a dirty plate, then scrolls a carousel
 * of items and places one, succeeding only if it is the clean plate. Play sets the dirty plate,
 * builds a shuffled list of item indexes and wires the remove, left, right and place buttons. Each
 * carousel image holds an offset from the current position in _displayOrder. Scrolling animates
 * every image one slot over, and UpdateDisplay refreshes their sprites from the shuffled list,
 * wrapping at both ends. Placing any item ends the game through the delayed success or failure
 * calls.
 */
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using MB_Scripts;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace Core.MiniGame
{
    /// <summary>
    /// Pairs a sprite with its display scale, used both for the plate and for the carousel images.
    /// </summary>
    [System.Serializable]
    public class Item
    {
        public Sprite sprite;
        public float scale = 1f;
    }
    public class MiniGameBBQ : MiniGame
    {
        [SerializeField] Image plate = null;
        [SerializeField] List<I2.Loc.LocalizedString> prompts = new List<I2.Loc.LocalizedString>();
        [SerializeField] TMP_Text promptText = null;
        [SerializeField] GameObject stepOne = null;
        [SerializeField] GameObject stepTwo = null;
        [Space]
        [SerializeField] ButtonKeyObject removePlateAction = null;
        [Space]
        [SerializeField] ButtonKeyObject placePlateAction = null;
        [SerializeField] ButtonKeyObject rightButton = null;
        [SerializeField] ButtonKeyObject leftButton = null;
        [Space]
        [SerializeField] Image[] utensilDisplay = null;
        public List<Item> items = new List<Item>();
        public int cleanPlateIndex;
        public int dirtyPlateIndex;
        private Dictionary<Image, int> _displayOrder = new Dictionary<Image, int>();
        private List<int> _ingredientIndexes;
        private int _ingredientIndex;

        protected override void Play()
        {
            base.Play();
            SetPlate(dirtyPlateIndex);
            stepOne.SetActive(true);
            stepTwo.SetActive(false);
            promptText.GetComponent<I2.Loc.Localize>()?.SetTerm(prompts[0].mTerm);
            for (int i = 0; i < utensilDisplay.Length; i++)
            {
                // Images start at offsets -1, 0, 1 and so on, so the second image sits at the
                // centre, at offset 0, showing the current item.
                _displayOrder.Add(utensilDisplay[i], i - 1);
            }
            // A range with count items.Count - 1 leaves the last entry of items out: with 5 items,
            // the carousel holds 0 to 3 in shuffled order.
            List<int> remainingIndexes = Enumerable.Range(0, items.Count - 1).ToList();
            remainingIndexes.Shuffle();
            _ingredientIndexes = remainingIndexes;
            // Releasing the remove button swaps step one for step two and changes the prompt. It
            // also slides the plate up and fades it out before hiding it.
            removePlateAction.OnKeyReleased.AddListener(() =>
            {
                stepOne.SetActive(false);
                stepTwo.SetActive(true);
                promptText.GetComponent<I2.Loc.Localize>()?.SetTerm(prompts[1].mTerm);
                (plate.transform as RectTransform).DOAnchorPosY(150, 0.15f).SetLink(plate.gameObject);
                plate.DOFade(0, 0.15f).OnComplete(() =>
                {
                    plate.gameObject.SetActive(false);
                }).SetLink(plate.gameObject);

            });
            rightButton.OnKeyReleased.AddListener(NextItem);
            leftButton.OnKeyReleased.AddListener(PrevItem);
            placePlateAction.OnKeyReleased.AddListener(PutItem);

            UpdateDisplay();
        }

        private void SetPlate(int index)
        {
            plate.sprite = items[index].sprite;
            plate.transform.localScale = Vector3.one * items[index].scale;
        }

        /// <summary>
        /// Advancing the index shifts every image one slot to the left (offset -1), wrapping from
        /// the last shuffled entry back to the first.
        /// </summary>
        private void NextItem()
        {
            _ingredientIndex++;
            if (_ingredientIndex >= _ingredientIndexes.Count) { _ingredientIndex = 0; }
            MoveIngredient(false);
        }

        private void PrevItem()
        {
            _ingredientIndex--;
            if (_ingredientIndex < 0) { _ingredientIndex = _ingredientIndexes.Count - 1; }
            MoveIngredient(true);
        }
        private void MoveIngredient(bool rightDirection)
        {
            int dirMultiplier = (rightDirection ? 1 : -1);
            foreach (KeyValuePair<Image, int> keyValue in _displayOrder.ToList())
            {
                int from = keyValue.Value;
                // An offset that would leave the ring of images jumps to the far side first. For
                // example, with four images 2 moving +1 becomes -2 and then -1; with three, 1 does.
                if (Mathf.Abs(from + dirMultiplier) > utensilDisplay.Length / 2f) { from -= dirMultiplier * utensilDisplay.Length; }
                int to = from + dirMultiplier;
                Move(keyValue.Key, from, to);
            }
        }

        /// <summary>
        /// Images are laid out 225 units apart by offset, so an image at offset -1 sits at x =
        /// -225. The offset and sprites are updated when the tween starts, not when it ends.
        /// </summary>
        private void Move(Image image, int from, int to)
        {
            image.gameObject.SetActive(true);
            RectTransform rt = (RectTransform)image.transform;
            float defaultPosX = 225;
            rt.DOLocalMoveX(defaultPosX * to, 0.2f).From(defaultPosX * from).OnStart(() =>
            {
                image.name = $"{from} -> {to}";
                _displayOrder[image] = to;
                UpdateDisplay();
            }).SetLink(image.gameObject);
        }
        private void PutItem()
        {
            stepTwo.SetActive(false);
            // The shown item is the shuffled entry at the current index, not the item index
            // itself.
            int itemIndex = _ingredientIndexes[_ingredientIndex];
            plate.gameObject.SetActive(true);
            SetPlate(itemIndex);
            (plate.transform as RectTransform).DOAnchorPosY(20, 0.15f).SetLink(plate.gameObject);
            plate.DOFade(1, 0.15f).SetLink(plate.gameObject);
            SingletonSO<AudioManager2>.I.PlaySFX(SoundEvent.SFX.Gameplay.Plate);
            // Any placement ends the game; only the item matching cleanPlateIndex counts as
            // success, with the default index 0.
            if (itemIndex == cleanPlateIndex)
            {
                DelayInvokeSuccess();
            }
            else
            {
                DelayInvokeFailure();
            }
        }
        private bool CheckIngredient(int stateIndex)
        {
            if (stateIndex == 0) { return true; } else { return false; }
        }

        private void UpdateDisplay()
        {
            foreach (KeyValuePair<Image, int> keyValue in _displayOrder)
            {
                // Each image shows the entry that lies its offset away from the current index.
                int currentIndex = _ingredientIndex + keyValue.Value;
                // Overflow wraps to the start, while underflow counts back from the end. With 4
                // entries, 4 shows entry 0, 5 shows entry 1, and -1 shows entry 3.
                if (currentIndex >= _ingredientIndexes.Count)
                {
                    currentIndex %= _ingredientIndexes.Count;
                }
                else if (currentIndex < 0)
                {
                    currentIndex = _ingredientIndexes.Count - Mathf.Abs(currentIndex);
                }
                int itemIndex = _ingredientIndexes[currentIndex];
                keyValue.Key.sprite = items[itemIndex].sprite;
                keyValue.Key.transform.localScale = Vector3.one * items[itemIndex].scale;
            }
        }
    }
}
