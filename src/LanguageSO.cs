using UnityEngine;

/// <summary>
/// One game language: its I2 language name and its name as written in that language.
/// </summary>
public class LanguageSO : ScriptableObject
{
    public string language;
    public string localizedName;
}
