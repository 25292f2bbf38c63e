/*
 * Shows one settings entry whose background state and text colour switch on highlight. An optional
 * key button highlights the entry when its key is released, and it stays hidden until a key is
 * assigned.
 */
using MB_Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class SettingOptionUI : MonoBehaviour
{
    [SerializeField]
    private SpriteState background;

    [SerializeField]
    private TextMeshProUGUI text;

    [SerializeField]
    private ButtonKeyObject button;

    public UnityEvent<bool> onHighlighted;

    private RectTransform _rectTransform;
    public RectTransform RectTransform
    {
        get
        {
            // The lazy lookup lets callers get the RectTransform even before Awake has cached it.
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }

            return _rectTransform;
        }
    }

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        button.OnKeyReleased.AddListener(() =>
        {
            Highlight(true);
        });
        button.gameObject.SetActive(false);
    }

    public void SetButtonKey(Key key)
    {
        button. keyCode = key;
        button.gameObject.SetActive(true);
    }

    public void SetButtonKeyEnabled(bool isEnabled)
    {
        button.gameObject.SetActive(isEnabled);
    }

    public void Highlight(bool isHighlighted)
    {
        // Highlighted uses background state 0 and white text; otherwise the entry uses state 1 and
        // a fixed colour given as 0–255 channels divided by 255. Listeners on onHighlighted hear
        // both cases.
        background.State = isHighlighted ? 0 : 1;
        text.color = isHighlighted ? Color.white : new Color(90f / 255f, 44f / 255f, 27f / 255f);
        onHighlighted?.Invoke(isHighlighted);
    }

    public void SetText(string value)
    {
        text.SetText(value);
    }
}
