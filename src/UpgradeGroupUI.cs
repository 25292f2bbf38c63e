/*
 * Shows one multi-level upgrade as a row of indicator images plus a text button. The button cycles
 * the chosen level and reports it through the onTrigger callback.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UpgradeGroupUI : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private GameObject disableObject;
    [SerializeField] private List<Image> indicators;
    [SerializeField] private TextWithWordObject textWordObject;
    private int _current;

    public void Setup(Sprite upgradeIcon, int upgradeCount, int current, LocalizedString text, Action<int> onTrigger)
    {
        _current = current;
        
        for (var i = 0; i < indicators.Count; i++)
        {
            indicators[i].gameObject.SetActive(i < upgradeCount);
        }
        
        gameObject.SetActive(true);
        image.sprite = upgradeIcon;
        
        Localize localizeComponent = textWordObject.GetComponent<Localize>();

        if (localizeComponent)
        {
            localizeComponent.Term = text.mTerm;
        }
        else
        {
            textWordObject.rawText = text;
        }

        // Clearing first keeps repeated Setup calls from stacking handlers. It also removes any
        // other listener on this event.
        textWordObject.OnTriggered.RemoveAllListeners();
        textWordObject.OnTriggered.AddListener(_ =>
        {
            // The level wraps from upgradeCount back to 0. For example, with upgradeCount 3 it
            // goes 0, 1, 2, 3, 0.
            _current++;
            if (_current > upgradeCount) _current = 0;
            RefreshUI();
            onTrigger.Invoke(_current);
        });

        RefreshUI();
    }

    public void RefreshUI()
    {
        for (int i = 0; i < indicators.Count; i++)
        {
            // Indicators below the current level are white and the rest are dark brown. Level 0
            // also shows disableObject.
            indicators[i].color = (i < _current) ? Color.white : new Color(90/255f, 44/255f, 27/255f);
        }
        
        disableObject.SetActive(_current == 0);
    }
    
}
