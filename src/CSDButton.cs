/*
 * Keeps a button's icon image and localized label in step with two serialized values. Assigning
 * either property pushes the change to the UI at once through UpdateDisplay.
 */
using UnityEngine.UI;
using I2.Loc;
using UnityEngine;

public class CSDButton : MonoBehaviour
{
    [Header("Internal Reference")]
    public Image image;
    public TextWithWordObject button;

    [SerializeField] private Sprite _icon;
    public Sprite icon
    {
        get => _icon;
        set
        {
            _icon = value;
            UpdateDisplay();
        }
    }

    [SerializeField] private LocalizedString _buttonName;
    public LocalizedString buttonName
    {
        get => _buttonName;
        set
        {
            _buttonName = value;
            UpdateDisplay();
        }
    }

    /// <summary>
    /// Each target is skipped when its reference is missing. The label changes only through a
    /// Localize component on the text object, by swapping its term, so a text object without one
    /// keeps its old label.
    /// </summary>
    public void UpdateDisplay()
    {
        if (image)
        {
            image.sprite = icon;
        }

        if (button)
        {
            var buttonLocalize = button.GetComponent<Localize>();
            if (buttonLocalize)
            {
                buttonLocalize.SetTerm(buttonName.mTerm);
            }
        }
    }
}
