/*
 * One menu row that edits a shared IntVariable within a min–max range. Triggering the label
 * selects the row, and only a selected row shows its next and previous buttons, which step the
 * value by one. The value lives in the variable, so changes made elsewhere also reach the display
 * through its Changed event.
 */
using System;
using FMODUnity;
using I2.Loc;
using MB_Scripts;
using TMPro;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ValueSelectorUI : MonoBehaviour, ISelectable
{
    private bool _isSelected = false;
    public bool isSelected
    {
        get => _isSelected;
        set
        {
            // Repeat assignments are ignored, so OnSelectedChanged fires only on real changes.
            if (_isSelected == value)
                return;
            
            _isSelected = value;
            OnSelectedChanged.Invoke(value);
            RefreshUI();
        }
    }

    [SerializeField] private IntVariable variable;
    [SerializeField] private int minValue;
    [SerializeField] private int maxValue;
    
    [SerializeField] private LocalizedString minValueText;
    [SerializeField] private LocalizedString maxValueText;
    
    int _value
    {
        get => variable.Value;
        set
        {
            // The value is clamped to minValue, and to maxValue only when maxValue >= minValue.
            // For example, range 0–10 turns 11 into 10, while a max below the min leaves no upper
            // limit.
            var v = Mathf.Max(value, minValue);
            if (maxValue >= minValue)
                v = Mathf.Min(v, maxValue);
            variable.Value = v;
            // RefreshUI is also registered on the variable's Changed event, so one step can
            // refresh the display twice.
            RefreshUI();
            // Listeners receive the stored, clamped value.
            OnValueChanged.Invoke(variable.Value);
        }
    }

    [SerializeField] private UnityEvent<bool> _OnSelectedChanged = new UnityEvent<bool>();

    public UnityEvent<bool> OnSelectedChanged
    {
        get { return _OnSelectedChanged; }
    }

    public UnityEvent<int> OnValueChanged = new UnityEvent<int>();
    
    [Header("Internal")]
    [SerializeField]
    private SpriteState selectedState;
    [SerializeField]
    private TextMeshProUGUI valueText;
    [SerializeField]
    private TextWithWordObject textObject;
    [SerializeField]
    private ButtonKeyObject nextButton;
    [SerializeField]
    private ButtonKeyObject prevButton;

    void OnEnable()
    {
        prevButton.OnKeyPressed.AddListener(DecreaseValue);
        nextButton.OnKeyPressed.AddListener(IncreaseValue);
        variable.Changed.Register(RefreshUI);
        textObject.OnTriggered.AddListener(OnTextObjectTriggered);
        RefreshUI();
    }
    
    void OnDisable()
    {
        nextButton.OnKeyPressed.RemoveListener(IncreaseValue);
        prevButton.OnKeyPressed.RemoveListener(DecreaseValue);
        textObject.OnTriggered.RemoveListener(OnTextObjectTriggered);
        
        variable.Changed.Unregister(RefreshUI);
    }

    void OnTextObjectTriggered(int v)
    {
        isSelected = true;
    }

    public void IncreaseValue()
    {
        _value++;
    }

    public void DecreaseValue()
    {
        _value--;
    }

    public void RefreshUI()
    {
        
        // At either bound, a non-empty localized label replaces the number. The min check wins
        // when both bounds are equal.
        if (_value == minValue && !String.IsNullOrEmpty(minValueText))
        {
            valueText.SetText(minValueText);
        } else if (_value == maxValue && !String.IsNullOrEmpty(maxValueText))
        {
            valueText.SetText(maxValueText);
        }
        else
        {
            valueText.SetText($"{_value}");
        }
        
        // A selected row gets visible arrow buttons, sprite state 0 and white text. An unselected
        // row gets hidden buttons, state 1 and dark brown text.
        nextButton.gameObject.SetActive(_isSelected);
        prevButton.gameObject.SetActive(_isSelected);
        
        selectedState.State = (_isSelected) ? 0 : 1;

        var c = (_isSelected) ? Color.white : new Color(90 / 255f, 44 / 255f, 27 / 255f);
        textObject.text_ui.color = c;
        valueText.color = c;
    }

    public void SetHighlight(bool highlighted)
    {
        isSelected = highlighted;
    }

    public void SetMinMax(int min, int max)
    {
        this.minValue = min;
        this.maxValue = max;
        // Self-assignment re-clamps the current value to the new range and raises OnValueChanged.
        _value = _value; // force refresh value
    }

    public void SetTriggerText(string text)
    {
        textObject.rawText = text;
    }
}
