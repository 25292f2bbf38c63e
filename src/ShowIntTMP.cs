/*
 * Mirrors an int atom into the attached TextMeshPro text. It subscribes to the value's change
 * event while enabled, unsubscribes on disable, and writes the current value as soon as it is
 * enabled.
 */
using UnityAtoms;
using UnityAtoms.BaseAtoms;
using UnityEngine;

[RequireComponent(typeof(TMPro.TextMeshProUGUI))]
public class ShowIntTMP : MonoBehaviour
{
    private TMPro.TextMeshProUGUI text;

    public IntReference value;

    private IntEvent valueChanged;

    private void Awake()
    {
        text = GetComponent<TMPro.TextMeshProUGUI>();

        valueChanged = value.GetEvent<IntEvent>();
    }

    private void OnEnable()
    {
        valueChanged.Register(UpdateDisplay);
        UpdateDisplay();
    }

    private void OnDisable()
    {
        valueChanged.Unregister(UpdateDisplay);
    }

    public void UpdateDisplay()
    {
        text.text = value.Value.ToString();
    }
}
