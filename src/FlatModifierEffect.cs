/*
 * Upgrade effect that copies the integer stored for the current stage into a shared int reference.
 */
using UnityAtoms.BaseAtoms;
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "UpgradeData", menuName = "Upgrade/FlatModifier", order = 0)]
public class FlatModifierEffect : AbstractUpgradeEffect
{
	public IntReference intReference;
	public List<int> values = new List<int>();

	public override void ApplyEffect()
	{
		// The index is not checked, so values needs an entry for every stage reached.
		intReference.Value = values[CurrentStage];
	}
}
