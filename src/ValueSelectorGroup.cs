/*
 * Makes a set of ValueSelectorUI entries behave like radio buttons: selecting one deselects the
 * rest.
 */
using I2.Loc;
using TMPro;
using UnityAtoms;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ValueSelectorGroup : MonoBehaviour
{
    [SerializeField]
    private ValueSelectorUI[] valueSelectors;

    private void Start()
    {
        foreach (var valueSelector in valueSelectors)
        {
            valueSelector.OnSelectedChanged.AddListener((b) =>
            {
                // Only a change to selected starts the sweep. The false events raised by
                // deselecting the others stop here.
                if (b)
                    OnValueSelectorHighlighted(valueSelector);
            });
        }

        for (int i = 0; i < valueSelectors.Length; i++)
        {
            // The first selector starts selected. An empty array leaves nothing selected.
            valueSelectors[i].SetHighlight(i == 0);
        }
    }

    void OnValueSelectorHighlighted(ValueSelectorUI valueSelector)
    {
        foreach (var selector in valueSelectors)
        {
            if (selector != valueSelector)
            {
                selector.SetHighlight(false);
            }
        }
    }
}
