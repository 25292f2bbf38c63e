using System.Collections.Generic;
using System.Linq;
using Core.LevelManagement;
using UnityEngine;

/// <summary>
/// The restaurants in story order. A restaurant opens once every level of the one before it is
/// won: at the current difficulty for IsAvailable, at any difficulty for IsAnyAvailable.
/// </summary>
[CreateAssetMenu(fileName = "LevelProgressionList", menuName = "Level Management/LevelProgressionList")]
public class LevelProgressionListSO : ScriptableObject
{
    public List<LevelProgression> levelProgressions = new List<LevelProgression>();

    /// <summary>
    /// Null for a level in no progression, such as the endless level.
    /// </summary>
    public LevelProgression GetLevelProgression(Level level)
    {
        return levelProgressions.FirstOrDefault(levelProgression => levelProgression.progressions.Contains(level));
    }

    public int GetLevelProgressionIndex(LevelProgression levelProgression)
    {
        return levelProgressions.IndexOf(levelProgression);
    }

    public bool GetIsFirstLevelProgression(LevelProgression levelProgression)
    {
        return levelProgressions.Count > 0 && levelProgressions[0] == levelProgression;
    }

    public bool GetIsLastLevelProgression(LevelProgression levelProgression)
    {
        return levelProgressions.Count > 0 && levelProgressions[levelProgressions.Count - 1] == levelProgression;
    }

    /// <summary>
    /// Null after the last progression.
    /// </summary>
    public LevelProgression GetNextLevelProgression(LevelProgression levelProgression)
    {
        var index = levelProgressions.IndexOf(levelProgression) + 1;
        return index < levelProgressions.Count ? levelProgressions[index] : null;
    }

    public bool IsAvailable(LevelProgression levelProgression)
    {
        var index = levelProgressions.IndexOf(levelProgression);
        return index == 0 || index > 0 && levelProgressions[index - 1].IsFinished();
    }

    public bool IsAnyAvailable(LevelProgression levelProgression)
    {
        var index = levelProgressions.IndexOf(levelProgression);
        return index == 0 || index > 0 && levelProgressions[index - 1].IsAnyFinished();
    }
}
