/*
 * Fills a row of multi-state sprites in proportion to a 0–1 value, and reruns whenever Value is
 * set, the component is enabled or the inspector edits it.
 */
using System;
using System.Collections.Generic;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.UI;

public class PatienceIndicatorUI : MonoBehaviour
{
    [SerializeField, Range(0, 1)] private float _value = 0.0f;
    public float Value
    {
        set
        {
            _value = value;
            RefreshUI();
        }
        get => _value;
    }

    public List<SpriteState> spriteStates = new List<SpriteState>();

    private int _lastIndex;

    private void OnEnable()
    {
        RefreshUI();
    }

    private void OnValidate()
    {
        RefreshUI();
    }

    public void RefreshUI()
    {
        // Example: Value 0.6 with 4 sprites gives i 2.4, s 2 and t 0.4, so sprites 0 and 1 call
        // SetLast, sprite 3 calls SetFirst and sprite 2 is partial. Value 0 gives s -1, so every
        // sprite calls SetFirst.
        float i = _value * spriteStates.Count;
        int s = Mathf.CeilToInt(i) - 1;
        float t = i - s;
        _lastIndex = s;
        for (int j = 0; j < spriteStates.Count; j++)
        {
            SpriteState sprite = spriteStates[j];
            SpriteBlinkBlink blink = sprite.GetComponent<SpriteBlinkBlink>();
            if (j < s)
            {
                sprite.SetLast();
                blink?.ChangeToOriginalMaterial();
                continue;
            }

            if (j > s)
            {
                sprite.SetFirst();
                blink?.ChangeToOriginalMaterial();
                continue;
            }

            // With 5 states and t 0.4, k is 1.6, m is 1 and n is 0.6, so State becomes 2. n lies
            // in (0, 1] and drops under 0.2 just after k passes a whole number, which gives a
            // flash that fades from 1 to 0.
            float k = t * (sprite.StateCount - 1);
            int m = Mathf.CeilToInt(k) - 1;
            var n = k - m;
            sprite.State = m + 1;
            var blinkDur = 0.2f;
            if (n < blinkDur)
            {
                blink?.ManualTickFlash(1 - n / blinkDur);
            }
            else
            {
                blink?.ChangeToOriginalMaterial();
            }
        }
    }
}
