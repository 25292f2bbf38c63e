/*
 * A language picker that cycles with wraparound through GlobalRef's language list. It shows the
 * selected language's localized name and stores it as GlobalRef's current language. Start selects
 * the entry matching the localization manager's current language, and the prev/next key buttons
 * are only listened to while enabled.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using MB_Scripts;
using RS;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class SelectLanguageUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI displayText;

    [SerializeField] private ButtonKeyObject prevButton;
    [SerializeField] private ButtonKeyObject nextButton;
    private int _current;

    private List<LanguageSO> languages => SingletonSO<GlobalRef>.I.languages.languages;

    private void Start()
    {
        var current = LocalizationManager.CurrentLanguage;
        var currentIdx = languages.FindIndex(lang => lang.language == current);
        // An unknown current language (index -1) falls back to the first entry.
        _current = currentIdx >= 0 ? currentIdx : 0;
        ApplyLanguage();
    }

    private void OnEnable()
    {
        if (prevButton)
        {
            prevButton.OnKeyPressed.AddListener(Prev);
        }
        if (nextButton)
        {
            nextButton.OnKeyPressed.AddListener(Next);
        }
    }

    private void OnDisable()
    {
        if (prevButton)
        {
            prevButton.OnKeyPressed.RemoveListener(Prev);
        }
        if (nextButton)
        {
            nextButton.OnKeyPressed.RemoveListener(Next);
        }
    }


    public void Next()
    {
        // Wraps around: with 3 languages, Next from index 2 goes to 0, and Prev from 0 goes to 2.
        if (_current + 1 >= languages.Count)
        {
            _current = 0;
        }
        else
        {
            _current++;
        }
        ApplyLanguage();
    }

    public void Prev()
    {
        if (_current - 1 < 0)
        {
            _current = languages.Count - 1;
        }
        else
        {
            _current--;
        }
        ApplyLanguage();
    }

    public void ApplyLanguage()
    {
        // Requires a non-empty list. This records the choice in GlobalRef; this method does not
        // change the localization manager's language itself.
        SingletonSO<GlobalRef>.I.currentLanguage = languages[_current];
        displayText.SetText(languages[_current].localizedName);
    }
}
