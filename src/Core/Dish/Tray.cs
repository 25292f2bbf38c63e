/*
 * Keeps the ordered list of tray slots, each holding either a finished dish or a preview
 * placeholder for a dish that is still being prepared. Capacity is re-read from GameBalance on
 * every access, and every change to the list, the current items or the size modifier fires
 * OnSlotChanged, which TrayUI uses to redraw. Previews are added at the end and later turn into
 * real dishes in place. Removal methods only take real dishes, and index-based lookups here line
 * up with TrayUI's slot widgets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using MB_Scripts;
using RS.Util;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Dish
{
    public class Tray : SingletonSceneMB<Tray>
    {
        public class TraySlot
        {
            public FinalNode item;
            public bool isPreview;
        }

        /// <summary>
        /// Read fresh on every access, so it can change between calls when the size modifier
        /// changes.
        /// </summary>
        public int traySize => SingletonSO<GameBalance>.I.GetTraySize();
        public List<TraySlot> slots { get; private set; } = new();
        public ButtonKeyObject trashButton;
        public UnityEvent OnSlotChanged = new UnityEvent();

        [NonSerialized] private FinalNode _currentItem;

        public FinalNode currentItem
        {
            get => _currentItem;
            // Fires OnSlotChanged on every assignment, even when the same value is set again.
            set
            {
                _currentItem = value;
                OnSlotChanged.Invoke();
            }
        }

        [NonSerialized] private ItemData _previewCurrentItem;

        public ItemData previewCurrentItem
        {
            get => _previewCurrentItem;
            set
            {
                _previewCurrentItem = value;
                OnSlotChanged.Invoke();
            }
        }

        void OnEnable()
        {
            var mod = SingletonSO<GameBalance>.I.traySizeMod;
            // A change in tray size is reported to the same listeners as a change in slot
            // contents.
            mod.Changed.Register(OnSlotChanged.Invoke);
        }

        void OnDisable()
        {
            var mod = SingletonSO<GameBalance>.I.traySizeMod;
            mod.Changed.Unregister(OnSlotChanged.Invoke);
        }

        public bool IsFull => slots.Count >= traySize;
        public bool IsEmpty => slots.Count == 0;

        public TraySlot FindPreviewSlot(FinalNode dishItem)
        {
            return slots.Find(slot => slot.item == dishItem && slot.isPreview);
        }

        public bool AddDish(FinalNode dishItem)
        {
            // Checked before any preview is converted, so it only detects another real copy of the
            // same dish.
            var existSame = slots.Exists(slot => slot.item == dishItem && !slot.isPreview);

            var previewSlot = FindPreviewSlot(dishItem);
            // Turning a matching preview into a real dish uses no new slot, so this path succeeds
            // even when the tray is full.
            if (previewSlot != null)
            {
                previewSlot.isPreview = false;
                EventBus<DishPreparedEvent>.Raise(new DishPreparedEvent()
                {
                    Dish = dishItem
                });

                if (slots.Count >= traySize)
                    SingletonMB<RestaurantEvents>.I.TrayFull(gameObject);
                if (existSame)
                    EventBus<SameDishEvent>.Raise(new SameDishEvent());
                OnSlotChanged?.Invoke();
                return true;
            }

            if (slots.Count < traySize)
            {
                // Places the dish right after the last real dish. Example: with traySize 3 and [A,
                // B(preview)], the last real index is 0, so C is inserted at 1, giving [A, C,
                // B(preview)]; the count reaches 3 and TrayFull is raised.
                var lastNonPreviewSlotIndex = slots.FindLastIndex(slot => !slot.isPreview);
                slots.Insert(lastNonPreviewSlotIndex + 1, new TraySlot()
                {
                    item = dishItem,
                    isPreview = false
                });
                EventBus<DishPreparedEvent>.Raise(new DishPreparedEvent()
                {
                    Dish = dishItem
                });

                if (slots.Count >= traySize)
                    SingletonMB<RestaurantEvents>.I.TrayFull(gameObject);
                if (existSame)
                    EventBus<SameDishEvent>.Raise(new SameDishEvent());

                OnSlotChanged?.Invoke();
                return true;
            }

            // Reached only when no matching preview exists and there is no room left.
            return false;
        }

        public bool AddPreview(FinalNode dishItem)
        {
            if (slots.Count < traySize)
            {
                slots.Add(new TraySlot()
                {
                    item = dishItem,
                    isPreview = true
                });
                // The new preview always sits at the end of the list, so its index is Count - 1.
                SingletonMB<RestaurantEvents>.I.TrayItemAdded(dishItem, slots.Count - 1);
                OnSlotChanged?.Invoke();
                return true;
            }

            return false;
        }

        public bool RemoveMostComplexDish(DishRequester requester, out FinalNode item)
        {
            var seq = slots.Where(slot => !slot.isPreview);
            if (seq.Count() > 0)
            {
                // Picks the real dish with the highest difficulty; RemoveDish then removes the
                // first real slot that holds that item.
                item = seq.MaxBy(slot => slot.item.difficulty).item;
                return RemoveDish(item, requester);
            }

            item = null;
            return false;
        }

        public bool RemoveRandomDish(DishRequester requester, out FinalNode item)
        {
            var seq = slots.Where(slot => !slot.isPreview);
            if (seq.Count() > 0)
            {
                item = seq.GetRandom().item;
                return RemoveDish(item, requester);
            }

            item = null;
            return false;
        }

        public bool RemoveRandomDish()
        {
            return RemoveRandomDish(out _);
        }

        public bool RemoveRandomDish(out FinalNode item)
        {
            var seq = slots.Where(slot => !slot.isPreview);
            if (seq.Count() > 0)
            {
                item = seq.GetRandom().item;
                return RemoveDish(item);
            }

            item = null;
            return false;
        }

        public bool RemoveDish(FinalNode dishItem, DishRequester requester)
        {
            var index = slots.FindIndex(slot => slot.item == dishItem && !slot.isPreview);
            if (index >= 0)
            {
                // The slot widget's position is read before RemoveAt, while the index still points
                // at this dish; the item then jumps from there to the requester.
                Transform slotTransform = SingletonMB<TrayUI>.I.slots[index].transform;
                slots.RemoveAt(index);
                OnSlotChanged?.Invoke();
                SingletonMB<ItemJumpManager>.I.DoJumpItem(dishItem, slotTransform.position,
                    requester.transform.position);
                return true;
            }

            return false;
        }

        public bool RemoveDish(FinalNode item)
        {
            var index = slots.FindIndex(slot => slot.item == item && !slot.isPreview);
            // When the item is not found, the index is -1, which the range check below rejects, so
            // the call returns false.
            return RemoveDish(index, out _);
        }

        public bool RemoveDish(int slotIndex, out FinalNode item)
        {
            if (slotIndex >= 0 && slotIndex < slots.Count)
            {
                // Preview slots cannot be removed through this path; TryUndoPreview removes them.
                if (slots[slotIndex].isPreview)
                {
                    item = null;
                    return false;
                }

                item = slots[slotIndex].item;
                slots.RemoveAt(slotIndex);
                OnSlotChanged?.Invoke();
                return true;
            }

            item = null;
            return false;
        }

        public void TryRemoveDish(int slotIndex)
        {
            RemoveDish(slotIndex, out _);
        }

        public void UpdateTraySize()
        {
            // Trims from the end down to traySize, with no per-slot events. Example: with 5 slots
            // and a size of 3, indices 4 and 3 are removed.
            for (int i = slots.Count - 1; i >= traySize; i--)
            {
                slots.RemoveAt(i);
            }

            OnSlotChanged?.Invoke();
        }

        public void ReserveSlot()
        {
            if (IsFull)
            {
                // Frees the first slot, but only when it holds a real dish; if slot 0 is a
                // preview, nothing is removed.
                TryRemoveDish(0);
            }
        }

        public bool TryProcessItem(FinalNode finalNode, bool isPreview = false, bool onlyChecking = false)
        {
            // Dry run that uses the same conditions as AddPreview and AddDish without changing
            // anything.
            if (onlyChecking)
            {
                if (isPreview)
                    return slots.Count < traySize;
                return FindPreviewSlot(finalNode) != null || slots.Count < traySize;
            }
            if (isPreview)
            {
                return AddPreview(finalNode);
            }

            return AddDish(finalNode);
        }

        public bool TryUndoPreview(FinalNode finalNode)
        {
            var slot = FindPreviewSlot(finalNode);
            if (slot != null)
            {
                slots.Remove(slot);
                OnSlotChanged?.Invoke();
            }

            return slot != null;
        }

        public Vector3 GetReceivePosition(FinalNode finalNode)
        {
            // Target is the slot just after the last real dish, clamped to the last slot. Example:
            // with traySize 4 and four real dishes, 3 + 1 = 4, which is clamped to 3; an empty
            // tray gives 0.
            int index = slots.FindLastIndex(slot => !slot.isPreview) + 1;
            if (index >= traySize)
                index = traySize - 1;
            var rSlot = FindPreviewSlot(finalNode);
            // A matching preview overrides this, because the dish will land in the preview's slot.
            if (rSlot != null)
            {
                index = slots.IndexOf(rSlot);
            }

            return GetReceivePosition(index);
        }

        public Vector3 GetReceivePosition(int index)
        {
            // The index is used directly on TrayUI.currentSlots without a range check.
            return SingletonMB<TrayUI>.I.currentSlots[index].slot.GetImagePivotWorld();
        }
    }
}
