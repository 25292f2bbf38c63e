/*
 * Runs debug hotkeys while the HasDebugConsole flag is on. F2 cancels all chef tasks, F3 sets
 * total sales to the current level's MaxGoal and force-closes the restaurant, and F4 toggles the
 * UI camera's GameObject. The flag is checked each frame before any key is read.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;

public class DebugShortcut : MonoBehaviour
{
    void Update()
    {
        if (SingletonSO<GlobalRef>.I.HasDebugConsole.Value == false) return;

        if (Keyboard.current.f2Key.wasPressedThisFrame)
        {
            CancelChefQueue();
        }

        if (Keyboard.current.f3Key.wasPressedThisFrame)
        {
            AutoWin();
        }
        
        if (Keyboard.current.f4Key.wasPressedThisFrame)
        {
           ToggleUI();
        }
    }

    void CancelChefQueue()
    {
        SingletonMB<Chef>.EI?.CancelAllTasks();
    }

    void AutoWin()
    {
        var defaultUpdater = SingletonMB<RestaurantManager>.EI?.defaultUpdater;

        // The auto-win is skipped when no updater is available.
        if (defaultUpdater == null) return;

        SingletonSO<GlobalRef>.I.totalSales.Value = SingletonSO<GlobalRef>.I.CurrentLevel.MaxGoal;
        defaultUpdater.ForceCloseRestaurant();
    }

    void ToggleUI()
    {
        SingletonSO<GlobalRef>.I.uiCamera.gameObject.SetActive(!SingletonSO<GlobalRef>.I.uiCamera.gameObject.activeSelf);
    }
}
