/*
 * Keeps an item's visuals in step with the ItemPicker on the same object. UpdateDisplay first
 * hides every optional widget and then turns on only those the current node needs: a sprite or a
 * name label, a stack counter, or a progress bar. It runs on enable, on Start and whenever the
 * picker signals a state change. For process items, Update also drives the fill and burn bars and
 * a blink effect every frame from the picker's progress.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace Core.Dish
{
    [RequireComponent(typeof(ItemPicker))]
    public class TrayItemUI2 : MonoBehaviour
    {
        private ItemPicker _itemPicker;
        public bool showItem = true;
        [SerializeField] private SpriteRenderer image;
        [SerializeField] TMP_Text itemNameText;
        [SerializeField] StackUI stackUI;
        public RectTransform progressBar, progressWarning, progressFill, progressBurn;

        private void Awake()
        {
            _itemPicker = GetComponent<ItemPicker>();
        }

        private void OnEnable()
        {
            _itemPicker.onStateChanged.AddListener(UpdateDisplay);
            UpdateDisplay();
        }

        private void OnDisable()
        {
            _itemPicker.onStateChanged.RemoveListener(UpdateDisplay);
        }

        public void Start()
        {
            UpdateDisplay();
        }

        public void Update()
        {
            if (_itemPicker.type != ItemNode.ItemType.Process)
                return;
            if (progressFill)
            {
                var anchorMax = progressFill.anchorMax;
                // Before processing finishes, the fill tracks progress; afterwards it stays full.
                anchorMax.x = _itemPicker.processed ? 1 : _itemPicker.progressProcess;
                progressFill.anchorMax = anchorMax;
            }

            if (progressBurn)
            {
                var anchorMax = progressBurn.anchorMax;
                // After processing, progressProcess is shown on the burn bar instead.
                anchorMax.x = _itemPicker.processed ? _itemPicker.progressProcess : 0;
                progressBurn.anchorMax = anchorMax;
            }

            if (progressWarning)
            {
                progressWarning.gameObject.SetActive(_itemPicker.processed);
            }

            if (image)
            {
                // The blink starts once progress reaches the warning threshold, and the ratio
                // falls toward 0 as progress nears 1. Example: with a threshold of 0.8, flashStart
                // is 0.2, and at a progress of 0.9 the tick value is 0.1 / 0.2 = 0.5.
                var flashTime = 1f - _itemPicker.progressProcess;
                var flashStart = 1f - _itemPicker.stageWarningThreshold;
                SpriteBlinkBlink blink = image.GetComponent<SpriteBlinkBlink>();
                if (flashTime <= flashStart)
                {
                    blink?.ManualTickFlash(flashTime / flashStart);
                }
                else
                {
                    blink?.ChangeToOriginalMaterial();
                }
            }
        }

        public void UpdateDisplay()
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // late state-change callback returns here.
            if (this == null) return;

            // Reset
            if (image)
            {
                image.enabled = false;
                image.sharedMaterial = SingletonSO<GlobalRef>.I.defaultMaterial;
            }

            if (itemNameText) itemNameText.enabled = false;
            if (stackUI) stackUI.gameObject.SetActive(false);
            if (progressBar) progressBar.gameObject.SetActive(false);

            // Settings

            var node = _itemPicker.itemNode;

            if (node == null)
                return;

            Sprite sprite = null;
            int index = -1;
            var isPreviewIndex = false;
            if (!showItem)
            {
                sprite = null;
            }
            else if (node.itemType == ItemNode.ItemType.Process)
            {
                // The real item index takes priority; a preview-only index is drawn faded at alpha
                // 0.3.
                index = _itemPicker.itemIndex != -1 ? _itemPicker.itemIndex : _itemPicker.previewIndex;
                isPreviewIndex = _itemPicker.itemIndex == -1 && _itemPicker.previewIndex != -1;
                if (index != -1)
                {
                    // Shows the input item's sprite until processing finishes, then the output
                    // item's sprite.
                    sprite = !_itemPicker.processed ? node.GetInputItemData(index).sprite
                        : node.GetOutputItemData(index).sprite;
                }
                else
                {
                    sprite = node.mainSprite;
                }
            }
            else
            {
                sprite = node.mainSprite;
            }

            var name = node.name;
            if (name != null) gameObject.name = name;

            if (sprite)
            {
                if (image)
                {
                    image.enabled = true;
                    image.sprite = sprite;
                    var color = image.color;
                    color.a = isPreviewIndex ? 0.3f : 1;
                    image.color = color;
                    // Highlights the item when the active combiner preview reports this node as
                    // usable.
                    if (SingletonMB<CookingManager>.I?.activeCombinerPreview?.IsItemNodePossible(node) == true)
                    {
                        image.sharedMaterial = SingletonSO<GlobalRef>.I.highlightMaterial;
                    }
                }
            }
            else
            {
                // Without a sprite, the node's name is shown as text instead.
                if (itemNameText)
                {
                    itemNameText.enabled = true;
                    itemNameText.text = name;
                }
            }

            if (node.itemType == ItemNode.ItemType.Stack)
            {
                if (stackUI)
                {
                    stackUI.gameObject.SetActive(true);
                    stackUI.SetValue(_itemPicker.currentStack, _itemPicker.stackSize);
                }
            }
            else if (node.itemType == ItemNode.ItemType.Process && progressBar && _itemPicker.isProcessing)
            {
                progressBar.gameObject.SetActive(true);
            }
        }
    }
}
