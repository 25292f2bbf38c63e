/*
 * Upgrade effect that layers stage-specific number modifiers onto one item node's stack, timing
 * and preparation settings. It then refreshes every item picker on that node so the pickers
 * reflect the change. Each modifier list is indexed by ShiftedStage, and a list too short for the
 * stage leaves that setting unchanged. Reset calls ResetMod on the node and refreshes the pickers
 * the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityAtoms.BaseAtoms;
using UnityEngine;

[CreateAssetMenu(fileName = "ItemNodeUpgrade", menuName = "Upgrade/ItemNode Modifier", order = 0)]
public class ItemNodeModifierEffect : AbstractUpgradeEffect
{
	public override bool isValid
	{
		get
		{
			// With no node the effect stays valid. Otherwise the restaurant manager must exist and
			// report the node as active, so a missing manager makes the effect invalid.
			bool active = this.itemNode == null || (SingletonMB<RestaurantManager>.EI?.IsObjectActive(this.itemNode) ?? false);
			return base.isValid && active;
		}
	}

    public ItemNode itemNode;

	public List<NumberModifier> maxStackMod = new List<NumberModifier>();
	public List<NumberModifier> initStackMod = new List<NumberModifier>();
	public List<NumberModifier> addStackMod = new List<NumberModifier>();
	public List<NumberModifier> processTimeMod = new List<NumberModifier>();
	public List<NumberModifier> burnTimeMod = new List<NumberModifier>();
	public List<NumberModifier> prepareDurationMultMod = new List<NumberModifier>();

    public override void ResetEffect()
    {
		if (itemNode == null) return;
		itemNode.ResetMod();
		UpdateItemPickers();
    }
	public override void ApplyEffect()
	{
		// A negative shifted stage, or no node, leaves the node untouched.
		if (ShiftedStage < 0 || itemNode == null) return;

		if (ShiftedStage < this.maxStackMod.Count)
		{
			// The result of Combine with the node's current modifier is stored back, so each apply
			// builds on the value already there.
			itemNode.maxStackMod = itemNode.maxStackMod.Combine(maxStackMod[ShiftedStage]);
		}
        if (ShiftedStage < this.initStackMod.Count)
		{
			itemNode.initStackMod = itemNode.initStackMod.Combine(initStackMod[ShiftedStage]);
		}
        if (ShiftedStage < this.addStackMod.Count)
		{
			itemNode.addStackMod = itemNode.addStackMod.Combine(addStackMod[ShiftedStage]);
		}
        if (ShiftedStage < this.processTimeMod.Count)
		{
			itemNode.processTimeMod = itemNode.processTimeMod.Combine(processTimeMod[ShiftedStage]);
		}
        if (ShiftedStage < this.burnTimeMod.Count)
		{
			itemNode.burnTimeMod = itemNode.burnTimeMod.Combine(burnTimeMod[ShiftedStage]);
		}
		if (ShiftedStage < this.prepareDurationMultMod.Count)
		{
			itemNode.prepareDurationModMod = itemNode.prepareDurationModMod.Combine(prepareDurationMultMod[ShiftedStage]);
		}

		UpdateItemPickers();
	}

	public void UpdateItemPickers()
	{
		// Only reached after a null check on itemNode in ResetEffect and ApplyEffect.
		foreach(var itemPicker in itemNode.GetItemPickers())
		{
			// The stack is reset before listeners run, so they see the refreshed stack.
			itemPicker.ResetStack();
			itemPicker.onStateChanged.Invoke();
		}
	}
}
