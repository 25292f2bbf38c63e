/*
 * Numeric and Rect helpers: index wrapping and clamping, exponential interpolation, ramp and
 * logistic weighting curves, piecewise interpolation over divider lists, and Rect union and
 * intersection. The curves build on each other: Rev variants mirror their base by negating x and
 * x0, Log variants apply it to base-2 logarithms, and MinMax variants multiply a curve rising at
 * xmin by one falling at xmax to form a bump. UnionRects and the sequence IntersectRect start from
 * InvalidRect and FullRect, which leave the first rect unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class MathUtil
{
	/// <summary>
	/// Infinite bounds, so intersecting any rect with it returns that rect.
	/// </summary>
	public static readonly Rect FullRect = Rect.MinMaxRect(float.NegativeInfinity, float.NegativeInfinity,
		float.PositiveInfinity, float.PositiveInfinity);
	/// <summary>
	/// Min above max, so the first union takes the other rect's bounds; UnionRects on an empty
	/// sequence returns it.
	/// </summary>
	public static readonly Rect InvalidRect = Rect.MinMaxRect(float.PositiveInfinity, float.PositiveInfinity,
		float.NegativeInfinity, float.NegativeInfinity);

	public static int Wrap(this int v, int maxExclusiveV)
	{
		if (maxExclusiveV <= 0) return -1;
		// Adding maxExclusiveV after % turns C#'s negative remainders positive: -1 with 5 gives
		// (-1 + 5) % 5 = 4. A range of zero or less returns -1.
		return (v % maxExclusiveV + maxExclusiveV) % maxExclusiveV;
	}

	public static int Clamp(this int v, int maxExclusiveV)
	{
		// Limits v to [0, maxExclusiveV - 1]; a range of 0 gives -1.
		return Mathf.Min(maxExclusiveV - 1, Mathf.Max(0, v));
	}

	public static float LerpExp(float a, float b, float t)
	{
		// Geometric interpolation: a = 1, b = 100, t = 0.5 gives 10.
		return Mathf.Pow(b / a, t) * a;
	}

	public static float LerpInvExp(float a, float b, float t)
	{
		// Inverse of LerpExp, the log of t/a in base b/a: t = 10 with a = 1, b = 100 gives 0.5.
		return Mathf.Log(t / a, b / a);
	}

	public static float Linear(float x, float x0 = 0f, float k = 1f, float L = 1f)
	{
		// Ramp that gives 0.5L at x0, 0 at x0 - k and L at x0 + k, clamped outside that band.
		return L * Mathf.Max(0, Mathf.Min(1, ((x - x0) / k * 0.5f + 0.5f)));
	}
	public static float RevLinear(float x, float x0 = 0f, float k = 1f, float L = 1f)
	{
		return Linear(-x, -x0, k, L);
	}

	public static float LinearLog(float x, float x0 = 0f, float k = 1f, float L = 1f)
	{
		return Linear(Mathf.Log(x, 2), Mathf.Log(x0, 2), k, L);
	}
	public static float RevLinearLog(float x, float x0 = 0f, float k = 1f, float L = 1f)
	{
		return RevLinear(Mathf.Log(x, 2), Mathf.Log(x0, 2), k, L);
	}

	public static float Logistic(float x, float x0 = 0f, float k = 1f, float L = 1f)
	{
		// Sigmoid that equals L/2 at x0; k sets the width, e.g. at x0 + k it is L/(1 + e^-2),
		// about 0.88L.
		return L / (1 + Mathf.Exp(-2 * (x - x0) / k));
	}
	public static float RevLogistic(float x, float x0 = 0f, float k = 1f, float L = 1f)
	{
		return Logistic(-x, -x0, k, L);
	}

	public static float LogisticLog(float x, float x0 = 0f, float k = 1f, float L = 1f)
	{
		return Logistic(Mathf.Log(x, 2), Mathf.Log(x0, 2), k, L);
	}
	public static float RevLogisticLog(float x, float x0 = 0f, float k = 1f, float L = 1f)
	{
		return RevLogistic(Mathf.Log(x, 2), Mathf.Log(x0, 2), k, L);
	}

	//compress both from x0-k to xmax
	public static float LinearMinMax(float x, float xmin = 0f, float xmax = 0f, float k = 1f, float L = 1f)
	{
		// With xmin 0, xmax 10, k 1 and L 1: x = 5 gives 1·1 = 1, and x = 0 gives 0.5·1 = 0.5.
		return Linear(x, xmin, k, L) * RevLinear(x, xmax, k, L);
	}

	//compress both from x0-k to xmax
	public static float LinearLogMinMax(float x, float xmin = 0f, float xmax = 0f, float k = 1f, float L = 1f)
	{
		return LinearLog(x, xmin, k, L) * RevLinearLog(x, xmax, k, L);
	}

	//compress both from x0-k to xmax
	public static float LogisticMinMax(float x, float xmin = 0f, float xmax = 0f, float k = 1f, float L = 1f)
	{
		return Logistic(x, xmin, k, L) * RevLogistic(x, xmax, k, L);
	}

	//compress both from x0-k to xmax
	public static float LogisticLogMinMax(float x, float xmin = 0f, float xmax = 0f, float k = 1f, float L = 1f)
	{
		return LogisticLog(x, xmin, k, L) * RevLogisticLog(x, xmax, k, L);
	}

	public static float InverseLerpSection(float v, IReadOnlyList<float> dividers)
	{
		// Fewer than two dividers return 0, since no section exists.
		if (dividers.Count < 2) return 0f;
		var b = 0;
		// Finds the last section whose start is at or below v; dividers [0, 10, 30] and v = 20
		// give b = 1, then 1 + InverseLerp(10, 30, 20) = 1.5.
		for (var i = 0; i < dividers.Count - 1; i++)
		{
			if (v < dividers[i]) break;
			b = i;
		}
		var a = dividers[b];
		var c = dividers[b + 1];
		return b + Mathf.InverseLerp(a, c, v);
	}

	public static float InverseLerpSectionFloat(float v, IReadOnlyList<float> dividers)
	{
		var n = dividers.Count();
		// Two or fewer dividers return 0; otherwise the section position is divided by n - 1 to
		// give 0..1.
		if (n <= 2) return 0f;
		return InverseLerpSection(v, dividers) / (n - 1);
	}

	public static float LerpSection(float v, IReadOnlyList<float> dividers)
	{
		if (dividers.Count < 2) return 0f;
		// Inverse of InverseLerpSection: v = 1.5 on [0, 10, 30] gives iF = 1, f = 0.5 and a result
		// of 20; Mathf.Lerp clamps f, so values past either end stop at the end dividers.
		var iF = Mathf.Clamp(Mathf.FloorToInt(v), 0, dividers.Count - 2);
		var f = v - iF;
		return Mathf.Lerp(dividers[iF], dividers[iF + 1], f);
	}

	public static float LerpSectionFloat(float v, IReadOnlyList<float> dividers)
	{
		var n = dividers.Count();
		if (n <= 2) return 0f;
		// Scales a 0..1 input to a section position, e.g. 0.75 on three dividers becomes 1.5.
		return LerpSection(v * (n - 1), dividers);
	}

	public static Rect GetRectFromNormalized(this Rect source, Rect normalizedRect)
	{
		// Maps normalized coordinates into source; a normalized rect (0, 0)–(1, 1) returns source
		// unchanged.
		return new Rect
		{
			xMin = Mathf.Lerp(source.xMin, source.xMax, normalizedRect.xMin),
			yMin = Mathf.Lerp(source.yMin, source.yMax, normalizedRect.yMin),
			xMax = Mathf.Lerp(source.xMin, source.xMax, normalizedRect.xMax),
			yMax = Mathf.Lerp(source.yMin, source.yMax, normalizedRect.yMax),
		};
	}

	public static Rect UnionRect(this Rect a, Rect b)
	{
		return Rect.MinMaxRect(
			Mathf.Min(a.xMin, b.xMin), Mathf.Min(a.yMin, b.yMin),
			Mathf.Max(a.xMax, b.xMax), Mathf.Max(a.yMax, b.yMax)
		);
	}

	public static Rect UnionRects(this IEnumerable<Rect> rects)
	{
		return rects.Aggregate(InvalidRect, UnionRect);
	}

	public static Rect IntersectRect(this Rect a, Rect b)
	{
		return Rect.MinMaxRect(
			Mathf.Max(a.xMin, b.xMin), Mathf.Max(a.yMin, b.yMin),
			Mathf.Min(a.xMax, b.xMax), Mathf.Min(a.yMax, b.yMax)
		);
	}

	public static Rect IntersectRect(this IEnumerable<Rect> rects)
	{
		return rects.Aggregate(FullRect, IntersectRect);
	}
}
