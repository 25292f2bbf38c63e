/*
 * Mirrors a float atom into the attached TextMeshPro text. It subscribes to the atom's change
 * event while enabled and refreshes right away on enable, so the text is current before the first
 * change.
 */
using DG.Tweening;
using TMPro;
using UnityAtoms;
using UnityAtoms.BaseAtoms;
using UnityEngine;

[RequireComponent(typeof(TMPro.TextMeshProUGUI))]
public class ShowFloatTMP : MonoBehaviour
{
    [SerializeField] private FloatReference floatValue;
    [SerializeField] private bool asPercent = false;

    private FloatEvent _valueChanged;

    private TextMeshProUGUI _text;

    private void Awake()
    {
        _text = GetComponent<TextMeshProUGUI>();
        _valueChanged = floatValue.GetEvent<FloatEvent>();
    }

    private void OnEnable()
    {
        _valueChanged.Register(UpdateDisplay);
        UpdateDisplay();
    }

    private void OnDisable()
    {
        _valueChanged.Unregister(UpdateDisplay);
    }

    public void UpdateDisplay()
    {
        if (asPercent)
        {
            // The P format multiplies by 100, so 0.25 shows as 25.00 with a percent sign, laid out
            // per the current culture.
            _text.text = $"{floatValue.Value:P}";
        }
        else
        {
            _text.text = $"{floatValue.Value}";
        }
    }
}
