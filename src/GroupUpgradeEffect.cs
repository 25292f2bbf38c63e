/*
 * Upgrade effect that bundles other effects: resetting or applying the group resets or applies
 * each child in list order. The group is valid only when its own base check passes and at least
 * one child is valid.
 */
using System.Collections.Generic;
using System.Linq;
using UnityAtoms.BaseAtoms;
using UnityEngine;

[CreateAssetMenu(fileName = "GroupUpgrade", menuName = "Upgrade/Group Upgrade", order = 0)]
public class GroupUpgradeEffect : AbstractUpgradeEffect
{
	public override bool isValid
	{
		get
		{
			return base.isValid && upgrades.Any(upgrade => upgrade.isValid);
		}
	}

	public List<AbstractUpgradeEffect> upgrades = new List<AbstractUpgradeEffect>();

	public override void ResetEffect()
	{
		foreach (var upgrade in upgrades)
		{
			upgrade.ResetEffect();
		}
	}
	public override void ApplyEffect()
	{
		foreach(var upgrade in upgrades)
		{
			// Each child gets this group as its parent before it applies.
			upgrade.parentGroup = this;
			upgrade.ApplyEffect();
		}
	}
}
