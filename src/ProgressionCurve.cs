/*
 * Serializable curve from min at t = 0 to max at t = 1, either polynomial (min + span·t^power) or
 * exponential (min·ratio^t). SetType chooses which two of min, mid, max, span and ratio are
 * stored, and the other getters derive their values from that pair, with mid meaning the value at
 * t = 0.5. Each setter calls UpdateParameter, which writes the derived values back into the fields
 * that aren't settable.
 */
using System;
using UnityEngine;

[Serializable]
public class ProgressionCurve
{
	[SerializeField, HideInInspector] protected SetType _setType;
	[SerializeField, HideInInspector] protected ProgressionType _progressionType;
	[SerializeField, HideInInspector] protected float _min;
	[SerializeField, HideInInspector] protected float _mid;
	[SerializeField, HideInInspector] protected float _max;
	[SerializeField, HideInInspector] protected float _span;
	[SerializeField, HideInInspector] protected float _power = 1f;
	[SerializeField, HideInInspector] protected float _ratio;

	public SetType setType { get => _setType; set { _setType = value; UpdateParameter(); } }
	public ProgressionType progressionType { get => _progressionType; set { _progressionType = value; UpdateParameter(); } }
	public float power { get => _power; set { _power = value; UpdateParameter(); } }
	public float min
	{
		get
		{
			// For a polynomial curve mid = min + span·0.5^power, so 2^power equals span/(mid -
			// min); with power 1, MidMax gives min = 2·mid - max.
			var powPower = Mathf.Pow(2, power);
			switch (setType)
			{
				case SetType.MinMax:
				case SetType.MinMid:
				case SetType.MinSpan:
				case SetType.MinRatio:
					return _min;

				case SetType.MaxSpan:
					return max - span;
				case SetType.MaxRatio:
					return max / ratio;
				case SetType.SpanRatio:
					// From max = ratio·min and max - min = span: ratio 3 and span 10 give min 5.
					return span / (ratio - 1);

				case SetType.MidMax:
					if (progressionType == ProgressionType.Exponential)
					{
						// The exponential mid is the geometric mean, mid² = min·max: mid 10 and
						// max 100 give min 1.
						return mid * mid / max;
					}
					return (powPower * mid - max) / (powPower - 1);
				case SetType.MidSpan:
					if (progressionType == ProgressionType.Exponential)
					{
						// Positive root of min² + span·min - mid² = 0, which follows from mid² =
						// min·(min + span).
						return (-span + Mathf.Sqrt(span * span + 4 * mid * mid)) / 2;
					}
					return mid - span / powPower;

				case SetType.MidRatio:
					if (progressionType == ProgressionType.Exponential)
					{
						return mid / Mathf.Sqrt(ratio);
					}
					// Solves mid = min + min·(ratio - 1)/2^power for min.
					return powPower * mid / (powPower - 1 + ratio);
			}
			// Fallback for a value outside the SetType cases.
			return float.NegativeInfinity;
		}

		set { _min = value; UpdateParameter(); }
	}
	/// <summary>
	/// Stored only when SetType includes Mid; otherwise it is evaluated at t = 0.5.
	/// </summary>
	public float mid { get => setType switch { SetType.MinMid or SetType.MidMax or SetType.MidSpan or SetType.MidRatio => _mid, _ => GetValue(0.5f) }; set { _mid = value; UpdateParameter(); } }
	public float max
	{
		get
		{
			var powPower = Mathf.Pow(2, power);
			switch (setType)
			{
				case SetType.MinMax:
				case SetType.MidMax:
				case SetType.MaxSpan:
				case SetType.MaxRatio:
					return _max;

				case SetType.MinSpan:
					return min + span;
				case SetType.MinRatio:
					return min * ratio;
				case SetType.SpanRatio:
					return ratio * span / (ratio - 1);

				case SetType.MinMid:
					if (progressionType == ProgressionType.Exponential)
					{
						return mid * mid / min;
					}
					// With power 1 this is 2·mid - min, e.g. min 0 and mid 5 give 10.
					return (powPower) * mid - (powPower - 1) * min;

				case SetType.MidSpan:
					if (progressionType == ProgressionType.Exponential)
					{
						return (span + Mathf.Sqrt(span * span + 4 * mid * mid)) / 2;
					}
					return mid + (powPower - 1) / (powPower) * span;

				case SetType.MidRatio:
					if (progressionType == ProgressionType.Exponential)
					{
						return mid * Mathf.Sqrt(ratio);
					}
					return powPower * mid * ratio / (powPower - 1 + ratio);
			}
			return float.NegativeInfinity;
		}
		set { _max = value; UpdateParameter(); }
	}
	/// <summary>
	/// Stored only for Span set types; otherwise max - min.
	/// </summary>
	public float span { get => setType switch { SetType.MinSpan or SetType.MidSpan or SetType.MaxSpan or SetType.SpanRatio => _span, _ => max - min }; set { _span = value; UpdateParameter(); } }
	/// <summary>
	/// Stored only for Ratio set types; otherwise max / min.
	/// </summary>
	public float ratio { get => setType switch { SetType.MinRatio or SetType.MidRatio or SetType.MaxRatio or SetType.SpanRatio => _ratio, _ => max / min }; set { _ratio = value; UpdateParameter(); } }

	public float GetValue(float t)
	{
		if (progressionType == ProgressionType.Exponential)
		{
			// Power is ignored here; t = 0.5 gives min·√ratio.
			return min * Mathf.Pow(ratio, t);
		}
		return min + span * Mathf.Pow(t, power);
	}

	void UpdateParameter()
	{
		// Power is reset first because the min and max formulas read 2^power.
		if (!canSetPower()) _power = 1;
		if (!canSetMin()) _min = min;
		if (!canSetMid()) _mid = mid;
		if (!canSetMax()) _max = max;
		if (!canSetSpan()) _span = span;
		if (!canSetRatio()) _ratio = ratio;
	}

	public bool hasPower()
	{
		// Linear also reports a power, but canSetPower allows changing it only for Polynomial.
		return progressionType switch { ProgressionType.Linear or ProgressionType.Polynomial => true, _ => false };
	}

	public bool canSetPower()
	{
		if (progressionType == ProgressionType.Polynomial)
		{
			return true;
		}
		return false;
	}

	public bool canSetMin()
	{
		return setType switch { SetType.MinMax or SetType.MinMid or SetType.MinSpan or SetType.MinRatio => true, _ => false };
	}

	public bool canSetMid()
	{
		return setType switch { SetType.MinMid or SetType.MidMax or SetType.MidSpan or SetType.MidRatio => true, _ => false };
	}

	public bool canSetMax()
	{
		return setType switch { SetType.MinMax or SetType.MidMax or SetType.MaxSpan or SetType.MaxRatio => true, _ => false };
	}

	public bool canSetSpan()
	{
		return setType switch { SetType.MinSpan or SetType.MidSpan or SetType.MaxSpan or SetType.SpanRatio => true, _ => false };
	}

	public bool canSetRatio()
	{
		return setType switch { SetType.MinRatio or SetType.MidRatio or SetType.MaxRatio or SetType.SpanRatio => true, _ => false };
	}

	public enum ProgressionType
	{
		Linear,
		Polynomial,
		Exponential
	}
	public enum SetType
	{
		MinMax,
		MinMid,
		MidMax,

		MinSpan,
		MidSpan,
		MaxSpan,

		MinRatio,
		MidRatio,
		MaxRatio,
		SpanRatio
	}
}
