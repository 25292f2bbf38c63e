/*
 * Upgrade effect that copies the float stored for the current stage into a shared float reference.
 */
using UnityAtoms.BaseAtoms;
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "UpgradeData", menuName = "Upgrade/PercentageModifier", order = 0)]
public class PercentageModifierEffect : AbstractUpgradeEffect
{
    public FloatReference floatVariable;
    public List<float> values = new List<float>();

    public override void ApplyEffect()
    {
        // The index is not checked, so values needs one entry for each stage reached.
        floatVariable.Value = values[CurrentStage];
    }
}
