using System;
using UnityAtoms.BaseAtoms;
using UnityEngine;
/// <summary>
/// Used to define each individual achievement
/// </summary>
[Serializable]
public class Achievement_t
{
    public Achievement m_eAchievementID;
    /// <summary>
    /// Name of the achievement
    /// </summary>
    public string m_strName;
    /// <summary>
    /// Description of the achievement
    /// </summary>
    public string m_strDescription;
    /// <summary>
    /// Determines if the achievement has already been unlocked
    /// </summary>
    public bool m_bAchieved;
    public VoidEvent triggerEvent;

    /// <summary>
    /// Every achievement starts unachieved; triggerEvent is not set by this constructor and stays
    /// unset until assigned elsewhere.
    /// </summary>
    public Achievement_t(Achievement achievementID, string name, string desc)
    {
        m_eAchievementID = achievementID;
        m_strName = name;
        m_strDescription = desc;
        m_bAchieved = false;
    }
}
