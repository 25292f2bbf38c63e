/*
 * Holds HUD references. While enabled it lowers the top of KeepInCameraBound's rect to 0.9 and
 * restores it to 1 on disable, and ToggleHUD shows or hides the HUD through alpha.
 */
using UnityEngine;

public class HUD : SingletonSceneMB<HUD>
{
    public CanvasGroup canvasGroup;
    public ScorebarUI scorebarUI;

    private void OnEnable()
    {
        SingletonMB<KeepInCameraBound>.I.rect.yMax = 0.9f;
    }
    
    void OnDisable()
    {
        SingletonMB<KeepInCameraBound>.I.rect.yMax = 1f;
    }

    public void ToggleHUD(bool toggle)
    {
        canvasGroup.alpha = toggle ? 1 : 0;
    }
}
