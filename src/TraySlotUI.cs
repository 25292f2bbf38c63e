/*
 * Drives one tray slot. It shows one of three tray images and binds a delete key to the slot's
 * position. RefreshUI reapplies both on enable and whenever SetIndex or SetState changes them.
 */
using System.Collections.Generic;
using Core.Dish;
using MB_Scripts;
using RS.Util;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class TraySlotUI : MonoBehaviour
{
    public int index;
    public Image leftTray;
    public Image midTray;
    public Image rightTray;
    public Image slot;

    public State state = State.Mid;

    public ButtonKeyObject delButton;
    
    public enum State
    {
        Left,
        Mid,
        Right
    }
    
    /// <summary>
    /// The slot index selects a digit key: index 0 gets Digit1, index 8 gets Digit9 and index 9
    /// gets Digit0. An index outside 0–9 throws in RefreshUI.
    /// </summary>
    public static List<Key> keys = new List<Key>()
    {
        Key.Digit1, Key.Digit2, Key.Digit3, Key.Digit4, Key.Digit5, Key.Digit6, Key.Digit7, Key.Digit8, Key.Digit9, Key.Digit0
    };

    private void OnEnable()
    {
        delButton.OnKeyPressed.AddListener(TrashDish);
        RefreshUI();
    }

    private void OnDisable()
    {
        delButton.OnKeyPressed.RemoveListener(TrashDish);
    }

    public void SetIndex(int index)
    {
        this.index = index;
        RefreshUI();
    }

    public void SetState(State state)
    {
        this.state = state;
        RefreshUI();
    }

    public void RefreshUI()
    {
        delButton.AssignNewKey(keys[index]);
        delButton.GetComponent<ButtonKeyView>().RefreshUI();
        
        // All three are hidden first, so exactly one stays visible for any defined State.
        leftTray.gameObject.SetActive(false);
        midTray.gameObject.SetActive(false);
        rightTray.gameObject.SetActive(false);
        
        switch (state)
        {
            case State.Left:
                leftTray.gameObject.SetActive(true);
                break;
            case State.Mid:
                midTray.gameObject.SetActive(true);
                break;
            case State.Right:
                rightTray.gameObject.SetActive(true);
                break;
        }
    }

    private void TrashDish()
    {
        // The sound and DishDeletedEvent follow whatever the removal attempt returns.
        Tray.I.TryRemoveDish(index);
        AudioManager2.I.PlaySFX(SoundEvent.SFX.Gameplay.FoodDelete);

        EventBus<DishDeletedEvent>.Raise(new DishDeletedEvent());
    }
}
