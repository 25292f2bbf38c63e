/*
 * Upgrade effect that drives a shared boolean: reset clears it, and applying switches it on only
 * at stage 1.
 */
using UnityAtoms.BaseAtoms;
using UnityEngine;

[CreateAssetMenu(fileName = "UpgradeData", menuName = "Upgrade/EnableModifier", order = 0)]
public class EnableModifierEffect : AbstractUpgradeEffect
{
	public BoolReference boolVariable;

	public override void ResetEffect()
	{
		boolVariable.Value = false;
	}

	public override void ApplyEffect()
	{
		// Applying at any other stage, including 0, writes false rather than leaving the flag
		// alone.
		boolVariable.Value = CurrentStage == 1;
	}

	public override int GetMaxStageCount()
	{
		return 1;
	}
}
