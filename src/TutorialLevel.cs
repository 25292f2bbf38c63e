using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A paged tutorial; whether it was played is kept in the save under the asset's name.
/// </summary>
[CreateAssetMenu(fileName = "TutorialLevel", menuName = "Tutorial/Tutorial Level")]
public class TutorialLevel : ScriptableObject
{
    public List<TutorialPage> pages = new List<TutorialPage>();

    public int GetTotalPage => pages.Count;

    public bool TutorialPlayed
    {
        get => SingletonSO<SavingManager>.I.saveData.TutorialIsDones.GetValueOrDefault(name);
        set => SingletonSO<SavingManager>.I.saveData.TutorialIsDones[name] = value;
    }

    public TutorialPage GetTutorialPageAt(int index)
    {
        return pages[index];
    }
}
