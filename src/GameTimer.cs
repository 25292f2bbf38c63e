/*
 * Shows a float variable as minutes and seconds in a TextMeshPro label. It updates only when the
 * variable's Changed event fires, not when the component is enabled.
 */
using UnityAtoms;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using TMPro;

public class GameTimer : MonoBehaviour
{
    [SerializeField] private FloatVariable timeLeftVariable;
    [SerializeField] private TextMeshProUGUI timerText;

    private void OnEnable()
    {
        timeLeftVariable.Changed.Register(UpdateText);
    }

    private void UpdateText(float value)
    {
        // Example: 125.7 gives minutes 2 and seconds 5, shown as "02:05".
        var minutes = Mathf.FloorToInt(value / 60);
        var seconds = Mathf.FloorToInt(value % 60);

        timerText.text = $"{minutes:00}:{seconds:00}";
    }

    private void OnDisable()
    {
        // Unregistering here keeps a disabled timer from receiving updates.
        timeLeftVariable.Changed.Unregister(UpdateText);
    }
}
