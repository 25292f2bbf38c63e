/*
 * Draws the Tray's slots on a fixed pool of TraySlotUI widgets. UpdateTraySize activates the first
 * traySize widgets as currentSlots and sets their edge states; UpdateDisplay then fills them from
 * Tray.slots, adding a faded preview of the current item in the first empty slot. Redraws happen
 * on enable, on every Tray.OnSlotChanged and on every tray-size change.
 */
using System.Collections.Generic;
using System.Linq;
using MB_Scripts;
using UnityEngine;

namespace Core.Dish
{
    public class TrayUI : SingletonSceneMB<TrayUI>
    {
        public Sprite leftSprite, midSprite, rightSprite;
        public List<TraySlotUI> slots;
        public List<TraySlotUI> currentSlots { get; private set; } = new();
        public ButtonKeyObject trashButton;

        private void OnEnable()
        {
            SingletonMB<Tray>.I.OnSlotChanged.AddListener(UpdateDisplay);
            var mod = SingletonSO<GameBalance>.I.traySizeMod;
            mod.Changed.Register(UpdateTraySize);
            UpdateDisplay();
            UpdateTraySize();
        }

        private void OnDisable()
        {
            SingletonMB<Tray>.I.OnSlotChanged.RemoveListener(UpdateDisplay);
            var mod = SingletonSO<GameBalance>.I.traySizeMod;
            mod.Changed.Unregister(UpdateTraySize);
        }

        public void UpdateDisplay()
        {
            for (int i = 0; i < currentSlots.Count; i++)
            {
                var img = currentSlots[i].slot;

                if (i < SingletonMB<Tray>.I.slots.Count)
                {
                    img.enabled = true;
                    // Real dishes are drawn opaque and previews at alpha 0.3.
                    img.sprite = SingletonMB<Tray>.I.slots[i].item.sprite;
                    var color = img.color;
                    color.a = SingletonMB<Tray>.I.slots[i].isPreview ? 0.3f : 1;
                    img.color = color;
                }
                else if (i == SingletonMB<Tray>.I.slots.Count && SingletonMB<Tray>.I.previewCurrentItem?.sprite != null)
                {
                    img.enabled = true;
                    img.sprite = SingletonMB<Tray>.I.previewCurrentItem.sprite;
                    var color = img.color;
                    color.a = 0.3f;
                    img.color = color;
                }
                else
                {
                    img.enabled = false;
                    img.sprite = null;
                }
            }
        }

        public void UpdateTraySize()
        {
            var traySize = SingletonMB<Tray>.I.traySize;
            // An out-of-range size is logged and ignored, so the previous layout and currentSlots
            // are kept.
            if (traySize < 2 || traySize > 8)
            {
                Debug.LogError($"Tray size {traySize} should be 2 - 8");
                return;
            }

            foreach (var slot in slots)
            {
                slot.gameObject.SetActive(false);
            }

            // When the pool holds fewer widgets than traySize, currentSlots is shorter than the
            // tray.
            currentSlots = slots.Take(traySize).ToList();

            for (int i = 0; i < currentSlots.Count; i++)
            {
                var slot = currentSlots[i];
                slot.gameObject.SetActive(true);
                // The ends use the left and right sprites and the inner slots use the middle one.
                // Example: with a size of 4, slot 0 is Left, slots 1 and 2 are Mid, and slot 3 is
                // Right.
                if (i == 0)
                    slot.SetState(TraySlotUI.State.Left);
                else if (i == currentSlots.Count - 1)
                    slot.SetState(TraySlotUI.State.Right);
                else
                    slot.SetState(TraySlotUI.State.Mid);
            }
            // Redraws because the set of visible widgets may have changed.
            UpdateDisplay();
        }
    }
}
