using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The upgrades a level type offers.
/// </summary>
[CreateAssetMenu(fileName = "UpgradeData", menuName = "Upgrade/Upgrade Data", order = 0)]
public class UpgradeData : ScriptableObject
{
    public List<AbstractUpgradeEffect> upgrades = new List<AbstractUpgradeEffect>();

    /// <summary>
    /// Every effect is reset before any is applied, because stacking effects combine onto the
    /// current value; so this can run again at any time without stacking twice.
    /// </summary>
    public void ApplyEffect()
    {
        foreach (var upgrade in upgrades)
        {
            upgrade.ResetEffect();
        }

        foreach (var upgrade in upgrades)
        {
            upgrade.ApplyEffect();
        }
    }
}
