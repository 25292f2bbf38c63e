/*
 * Upgrade effect that folds the modifier for the shifted stage into a shared number modifier.
 * Reset replaces that shared value with NumberModifier(1f, 0f).
 */
using System;
using System.Collections.Generic;
using UnityAtoms.BaseAtoms;
using UnityEngine;

[CreateAssetMenu(fileName = "NumberModifierUpgrade", menuName = "Upgrade/NumberModifier Modifier", order = 0)]
public class NumberModifierEffect : AbstractUpgradeEffect
{
    public NumberModifierReference numberModifierVariable;
    public List<NumberModifier> mods = new List<NumberModifier>();

    public override void ResetEffect()
    {
        numberModifierVariable.Value = new NumberModifier(1f, 0f);
    }
    public override void ApplyEffect()
    {
        if (ShiftedStage < 0)
        {
            return;
        }

        // A stage beyond the list is skipped instead of throwing, and the shared value stays as it
        // is.
        if (ShiftedStage < mods.Count)
        {
            numberModifierVariable.Value = numberModifierVariable.Value.Combine(mods[ShiftedStage]);
        }
    }
}
