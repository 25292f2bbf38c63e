/*
 * Multiply-then-add number modifier, a plain struct that converts to it, and extensions that
 * apply, scale and combine modifiers; each extension treats a null modifier as ×1, +0.
 */
using System;
using UnityEngine;

[Serializable]
public class NumberModifier
{
	public float mul => _mul;
	public float add => _add;

	/// <summary>
	/// FormerlySerializedAs keeps data that was saved under the older field names.
	/// </summary>
	[SerializeField, UnityEngine.Serialization.FormerlySerializedAs("multiplier")] float _mul = 1f;
	[SerializeField, UnityEngine.Serialization.FormerlySerializedAs("addition")] float _add = 0f;

	public NumberModifier(float mul = 1f, float add = 0f)
	{
		_mul = mul;
		_add = add;
	}
}

[Serializable]
public struct NumberModifierStruct
{
	public float multiplier;
	public float add;

	public static implicit operator NumberModifier(NumberModifierStruct source)
	{
		return new NumberModifier(source.multiplier, source.add);
	}
}

public static class NumberModifierExtension
{
	public static float Apply(this NumberModifier mod, float number)
	{
		if (mod == null) return number;
		return number * mod.mul + mod.add;
	}

	public static int Apply(this NumberModifier mod, int number)
	{
		if (mod == null) return number;
		// Rounds the result: 3 × 1.5 + 0 = 4.5 becomes 4, since RoundToInt rounds halves to even.
		return Mathf.RoundToInt(number * mod.mul + mod.add);
	}

	public static NumberModifier Scale(this NumberModifier mod, float scale)
	{
		// The multiplier is raised to the power scale and the addend multiplied by it: ×2, +3 at
		// scale 2 becomes ×4, +6.
		float mul = Mathf.Pow(mod?.mul ?? 1, scale);
		float add = (mod?.add ?? 0) * scale;
		return new NumberModifier(mul, add);
	}

	public static NumberModifier Combine(this NumberModifier mod, NumberModifier another)
	{
		// Multipliers multiply and addends sum, so ×2, +3 combined with itself is ×4, +6.
		float mul = (mod?.mul ?? 1f) * (another?.mul ?? 1f);
		float add = (mod?.add ?? 0f) + (another?.add ?? 0f);
		return new NumberModifier(mul, add);
	}
}
