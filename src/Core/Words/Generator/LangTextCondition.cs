/*
 * True when the current localization language equals the language stored in the assigned
 * LanguageSO.
 */
using I2.Loc;
using UnityEngine;

namespace Core.Words.Generator
{
    public class LangTextCondition : ITextCondition
    {
        public LanguageSO isLanguage;

        public bool Evaluate()
        {
            return LocalizationManager.CurrentLanguage == isLanguage.language;
        }
    }
}
