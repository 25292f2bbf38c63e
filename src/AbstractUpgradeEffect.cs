using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One purchasable upgrade. Stage 0 is not bought; each purchase raises the stage by one and
/// costs upgradeCosts[stage]. The story stage is kept in the save, the endless stage in the
/// endless settings, and a member of a group follows its group's stage.
/// </summary>
public abstract class AbstractUpgradeEffect : ScriptableObject
{
    [Serializable]
    public class UpgradeData
    {
        public int CurrentStage;
        // The price paid for each stage bought, so SpentStars stays right if the costs change.
        public List<int> UpgradeCosts = new List<int>();
    }

    public LocalizedString upgradeButton;
    public LocalizedString upgradeTitle;
    public LocalizedString upgradeDesc;
    public Sprite upgradeSprite;
    public Sprite upgradeIcon;
    public List<int> upgradeCosts = new List<int>();

    [NonSerialized]
    public GroupUpgradeEffect parentGroup;

    [NonSerialized]
    public UnityEvent<int> OnStageChanged = new UnityEvent<int>();

    private UpgradeData storyData => SingletonSO<SavingManager>.I.saveData.GetUpgradeData(this);

    public int CurrentStage
    {
        get
        {
            if (parentGroup)
            {
                return parentGroup.CurrentStage;
            }

            return SingletonSO<GlobalRef>.I.isEndless.Value
                ? SingletonSO<EndlessSettings>.I.enabledUpgrades.GetValueOrDefault(name, 0)
                : storyData.CurrentStage;
        }
    }

    /// <summary>
    /// The index of the last stage bought: -1 before the first purchase.
    /// </summary>
    public int ShiftedStage => CurrentStage - 1;

    /// <summary>
    /// Whether the upgrade counts in the current level; subclasses narrow it down.
    /// </summary>
    public virtual bool isValid => true;

    public abstract void ApplyEffect();

    /// <summary>
    /// Effects that stack onto a value put back its base here; effects that set the value outright
    /// have nothing to undo.
    /// </summary>
    public virtual void ResetEffect()
    {
    }

    public virtual int GetMaxStageCount()
    {
        return upgradeCosts.Count;
    }

    public int GetUpgradeCost()
    {
        return upgradeCosts[CurrentStage];
    }

    public bool IsMaxUpgrade()
    {
        return CurrentStage >= GetMaxStageCount();
    }

    public bool IsStoryMaxUpgrade()
    {
        return storyData.CurrentStage >= GetMaxStageCount();
    }

    /// <summary>
    /// Buys the next story stage; the caller applies the effects and saves.
    /// </summary>
    public void UpgradeEffect()
    {
        storyData.UpgradeCosts.Add(GetUpgradeCost());
        storyData.CurrentStage++;
        OnStageChanged.Invoke(CurrentStage);
    }
}
