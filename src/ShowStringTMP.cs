/*
 * Mirrors a string reference onto the attached TextMeshProUGUI and redraws whenever the
 * reference's change event fires while the component is enabled.
 */
using TMPro;
using UnityAtoms.BaseAtoms;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class ShowStringTMP : MonoBehaviour
{
    private TextMeshProUGUI text;
    public StringReference value;
    private StringEvent valueChanged;

    private void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
        // Cached in Awake so that OnEnable and OnDisable register and unregister on the same
        // event.
        valueChanged = value.GetEvent<StringEvent>();
    }

    private void OnEnable()
    {
        valueChanged.Register(UpdateDisplay);
        // The immediate refresh picks up any change made while the component was disabled.
        UpdateDisplay();
    }

    private void OnDisable()
    {
        valueChanged.Unregister(UpdateDisplay);
    }

    public void UpdateDisplay()
    {
        text.text = value.Value;
    }
}
