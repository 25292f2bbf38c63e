/*
 * Keeps a persistent typing-display canvas bound to the current UI camera and spawns a popup at
 * each left click. Because scene changes replace cameras, the canvas camera is set again on start
 * and after every scene load. The keypress-indicator setting shows or hides the input preview.
 * Both subscriptions are removed when the singleton is destroyed.
 */
using TMPro;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TypingDisplayManager : SingletonMB<TypingDisplayManager>
{
    public Canvas canvas;
    public GameObject preview;

    protected override void SingletonAwakened()
    {
        base.SingletonAwakened();
        
        SceneManager.sceneLoaded += this.SceneLoaded;

        // Registering here means a later change to the setting toggles the preview live. The
        // initial state isn't applied by this call.
        SettingManager.I.enableKeypressIndicator.Changed.Register(ToggleInputPreview);
    }

    protected override void SingletonStarted()
    {
        base.SingletonStarted();
        canvas.worldCamera = GlobalRef.I.uiCamera;
    }

    protected override void SingletonDestroyed()
    {
        base.SingletonDestroyed();
        SceneManager.sceneLoaded -= SceneLoaded;
        SettingManager.I.enableKeypressIndicator.Changed.Unregister(ToggleInputPreview);
    }

    private void Update()
    {
        if(Input.GetMouseButtonDown(0))
        {
            Vector2 mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            // The click's screen position is converted through Camera.main into world space before
            // the popup is spawned.
            PopupUI.SpawnMouseClick((Vector2)Camera.main.ScreenToWorldPoint(mousePosition));
        }
    }

    void SceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        // GlobalRef re-finds the UI camera once the previous one is destroyed, so the new scene's
        // camera is picked up here.
        canvas.worldCamera = GlobalRef.I.uiCamera;
    }

    public void ToggleInputPreview(bool toggle)
    {
        preview.SetActive(toggle);
    }
}
