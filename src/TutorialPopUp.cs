/*
 * Shows a tutorial popup from a TutorialContent, revealing the image, title, description and
 * continue button only when each has data or is requested. Show stores the content and flag,
 * activates the object and redraws it. OnEnable also redraws and subscribes to the continue key.
 * Pressing that key hides the popup, then raises OnContinue.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using MB_Scripts;

public class TutorialPopUp : SingletonSceneMB<TutorialPopUp>
{
    public TutorialContent content;
    public bool showContinue = true;

    public RectTransform imageGroup;
    public Image image;
    public TMP_Text title;
    public TMP_Text description;
    public RectTransform buttonGroup;

    public ButtonKeyObject continueButton;

    /// <summary>
    /// Pairing this subscription with the removal in OnDisable stops listeners from stacking up
    /// across enable cycles.
    /// </summary>
    private void OnEnable()
    {
        continueButton.OnKeyPressed.AddListener(KeyPressedHandler);
        UpdateDisplay();
    }

    private void OnDisable()
    {
        continueButton.OnKeyPressed.RemoveListener(KeyPressedHandler);
    }

    public void Show(TutorialContent content, bool showContinue)
    {
        this.content = content;
        this.showContinue = showContinue;
        Show();
    }

    public void Show()
    {
        // Activating an inactive object runs OnEnable, which already redraws, so the display may
        // refresh twice here.
        gameObject.SetActive(true);
        UpdateDisplay();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void KeyPressedHandler()
    {
        // Hiding comes before the event, so a listener that calls Show again leaves the popup
        // visible.
        Hide();
        OnContinue.Invoke();
    }

    public UnityEvent OnContinue = new UnityEvent();

    public void UpdateDisplay()
    {
        // Every part starts hidden, so parts left over from earlier content vanish when the new
        // content lacks them.
        imageGroup.gameObject.SetActive(false);
        title.gameObject.SetActive(false);
        description.gameObject.SetActive(false);
        buttonGroup.gameObject.SetActive(false);

        if(content.image != null)
        {
            imageGroup.gameObject.SetActive(true);
            image.sprite = content.image;
        }

        if(!string.IsNullOrEmpty(content.title))
        {
            title.gameObject.SetActive(true);
            title.text = content.title;
        }

        if (!string.IsNullOrEmpty(content.description))
        {
            description.gameObject.SetActive(true);
            description.text = content.description;
        }

        if(showContinue)
        {
            buttonGroup.gameObject.SetActive(true);
        }

        // Rebuilds the layout now, so the popup resizes to the parts just toggled rather than on a
        // later frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }
}
