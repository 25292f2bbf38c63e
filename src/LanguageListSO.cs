using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The languages the player can choose, in menu order.
/// </summary>
public class LanguageListSO : ScriptableObject
{
    public List<LanguageSO> languages = new List<LanguageSO>();
}
