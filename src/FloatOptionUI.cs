/*
 * Shows a FloatVariable in the range 0 to 1 as a row of indicator squircles and steps it one
 * indicator at a time with decrease and increase buttons. The value is stored only in the
 * FloatVariable; the indicators are redrawn whenever it changes. Highlight recolours the row and
 * shows or hides the step buttons.
 */
using MB_Scripts;
using TMPro;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class FloatOptionUI : MonoBehaviour
{
    [SerializeField] private FloatVariable floatVar;

    [SerializeField] private SpriteState background;
    
    [SerializeField] private UISquircle[] indicators;

    [SerializeField] private ButtonKeyObject decreaseButton;
    [SerializeField] private ButtonKeyObject increaseButton;
    
    [SerializeField] private TextMeshProUGUI text;

    public TextWithWordObject TextWithWordObject;

    /// <summary>
    /// Maps the value to a count of lit indicators, rounding up. With 5 indicators, 0.5 gives
    /// ceil(2.5) = 3. The setter maps back and clamps, so decreasing from 0 stays at 0 and 3
    /// becomes 0.6.
    /// </summary>
    private int _index
    {
        get => Mathf.CeilToInt(Mathf.Clamp01(floatVar.Value) * indicators.Length);
        
        set
        {
            floatVar.Value = Mathf.Clamp01(value / (float)indicators.Length);
        }
    }

    private void Awake()
    {
        decreaseButton.OnKeyPressed.AddListener(DecreaseValue);
        increaseButton.OnKeyPressed.AddListener(IncreaseValue);

        // The step buttons stay hidden until Highlight(true) shows them.
        decreaseButton.gameObject.SetActive(false);
        increaseButton.gameObject.SetActive(false);
        
        floatVar.Changed.Register(RefreshUI);
    }

    private void OnDestroy()
    {
        floatVar.Changed.Unregister(RefreshUI);
    }

    private void OnEnable()
    {
        RefreshUI();
    }
    
    private void RefreshUI()
    {
        var index = _index;
        
        // Keeps each indicator's current colour and changes only its alpha: indicators before
        // index are fully opaque, and the rest are set to half alpha.
        for (var i = 0; i < indicators.Length; i++)
        {
            var squircle = indicators[i];
            var color = squircle.color;

            if (i < index)
            {
                color.a = 1;
                if (squircle)
                    squircle.color = color;
                continue;
            }
            
            if (i + 1 > index)
            {
                color.a = .5f;
                if (squircle)
                    squircle.color = color;
            }
        }
    }

    public void IncreaseValue()
    {
        _index++;
    }
    
    public void DecreaseValue()
    {
        _index--;
    }

    public void Highlight(bool isHighlighted)
    {
        var color = isHighlighted ? Color.white : new Color(0.3529412f, 0.172549f, 0.1058824f);

        background.State = isHighlighted ? 0 : 1;
        
        text.color = color;

        foreach (var squircle in indicators)
        {
            squircle.color = color;
        }

        decreaseButton.gameObject.SetActive(isHighlighted);
        increaseButton.gameObject.SetActive(isHighlighted);
        
        // Highlight resets every indicator to full alpha in the new colour, so RefreshUI must run
        // afterwards to dim the unlit ones again.
        RefreshUI();
    }
}
