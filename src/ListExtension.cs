/*
 * Extension helpers for lists and sequences: an in-place shuffle, index access that grows a list
 * with filler values, uniform and weighted random picks, and small sequence transforms. The
 * weighted overloads all pass their weights to the IEnumerable<float> version, and the logistic
 * variants first shape each weight through MathUtil.LogisticMinMax. GetWrap and GetClamp rely on
 * MathUtil's int Wrap and Clamp to bring an index into range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Random = System.Random;

public static class ListExtension
{
	/// <summary>
	/// Fallback generator, shared by every call that passes no Random of its own.
	/// </summary>
	private static readonly Random rng = new Random();

	public static void Shuffle<T>(this IList<T> list, Random random = null)
	{
		if (random == null) random = rng;
		int n = list.Count;
		// Fisher–Yates: each pass picks k in [0, n] and swaps that item into slot n, so the tail
		// fills with a uniform random permutation; lists of 0 or 1 items are left unchanged.
		while (n > 1)
		{
			n--;
			int k = random.Next(n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}

	public static T GetDefault<T>(this IList<T> list, int index, T defaultValue = default)
	{
		// Pads with defaultValue up to and including index so that list[index] exists afterwards;
		// e.g. Count 2 and index 4 append items at 2, 3 and 4.
		for (int i = list.Count; i <= index; i++)
		{
			list.Add(defaultValue);
		}
		return list[index];
	}

	public static T GetDefault<T>(this IList<T> list, int index, Func<int, T> defaultGenerator)
	{
		// The generator receives each new slot's index, so filler values can depend on their
		// position.
		for (int i = list.Count; i <= index; i++)
		{
			list.Add(defaultGenerator(i));
		}
		return list[index];
	}

	public static T SetDefault<T>(this IList<T> list, int index, T value, T defaultValue = default)
	{
		// Grows the list the same way GetDefault does, then overwrites the target slot and returns
		// the stored value.
		for (int i = list.Count; i <= index; i++)
		{
			list.Add(defaultValue);
		}
		list[index] = value;
		return list[index];
	}

	public static T SetDefault<T>(this IList<T> list, int index, T value, Func<int, T> defaultGenerator)
	{
		for (int i = list.Count; i <= index; i++)
		{
			list.Add(defaultGenerator(i));
		}
		list[index] = value;
		return list[index];
	}

	public static T GetRandom<T>(this IEnumerable<T> list, Random random = null)
	{
		if (random == null) random = rng;
		// An empty sequence yields default(T); Count() and ElementAt may each enumerate a lazy
		// source again.
		if (list.Count() == 0) return default(T);
		return list.ElementAt(random.Next(list.Count()));
	}

	public static T GetWeightedRandom<T>(this IEnumerable<T> list, Func<T, float> toWeight, Random random = null)
	{
		// Items and weights are paired by position; the Select is lazy, so toWeight runs again
		// each time a weight is read.
		return list.GetWeightedRandom(list.Select(toWeight), random);
	}

	public static T GetWeightedRandom<T>(this IEnumerable<T> list, Func<T, int, float> toWeight, Random random = null)
	{
		return list.GetWeightedRandom(list.Select(toWeight), random);
	}

	public static T GetWeightedRandom<T>(this IEnumerable<T> list, IEnumerable<float> weights, Random random = null)
	{
		if (random == null) random = rng;
		if (list.Count() == 0) return default(T);
		// Get the total sum of all the weights.
		var weightSum = weights.Aggregate((a, b) => a + b);
		// Step through all the possibilities, one by one, checking to see if each one is selected.
		var randomNumber = random.NextDouble() * weightSum;
		// Roulette walk, e.g. weights 1, 2, 1 sum to 4; a draw of 2.5 drops to 1.5 after the first
		// item and to -0.5 after the second, so the second is returned.
		for (int i = 0; i < list.Count(); ++i)
		{
			randomNumber -= weights.ElementAt(i);
			if (randomNumber < 0)
				return list.ElementAt(i); // When we find a possibility that is selected, return it.
		}
		// If execution gets here, there was a problem. Select the last possibility.
		return list.Last();
	}

	public static T GetWeightedRandomLogistic<T>(this IEnumerable<T> list, Func<T, float> toWeight, float xmin = 0f, float xmax = 0f, float k = 1f, float L = 1f, Random random = null)
	{
		// Each weight becomes LogisticMinMax(toWeight(item)), a bump that is high between xmin and
		// xmax and falls off outside.
		return list.GetWeightedRandom(list.Select(item => MathUtil.LogisticMinMax(toWeight(item), xmin, xmax, k, L)), random);
	}

	public static T GetWeightedRandomLogistic<T>(this IEnumerable<T> list, Func<T, float> toWeight, Func<T, float> toWeight2, float xmin = 0f, float xmax = 0f, float k = 1f, float L = 1f, Random random = null)
	{
		// The logistic bump is multiplied by a second per-item factor before the pick.
		return list.GetWeightedRandom(list.Select(item => MathUtil.LogisticMinMax(toWeight(item), xmin, xmax, k, L) * toWeight2(item)), random);
	}

	public static string Stringify<T>(this IList<T> list, char separator = ',')
	{
		return string.Join(separator, list);
	}

	public static T GetWrap<T>(this IReadOnlyList<T> list, int index)
	{
		// Null or empty lists give default(T); Wrap maps -1 to the last item, e.g. index -1 in a
		// list of 4 reads slot 3.
		if (list == null || list.Count <= 0) return default(T);
		return list[index.Wrap(list.Count)];
	}

	public static T GetClamp<T>(this IReadOnlyList<T> list, int index)
	{
		if (list == null || list.Count <= 0) return default(T);
		// Out-of-range indices stick to the ends: -3 reads slot 0 and 9 in a list of 4 reads slot
		// 3.
		return list[index.Clamp(list.Count)];
	}

	public static IEnumerable<T> InsertInBetween<T>(this IEnumerable<T> list, T value)
	{
		var count = list.Count();
		// Puts value between neighbours, e.g. [a, b, c] gives a, v, b, v, c; count is taken first,
		// so the source is enumerated twice.
		return list.SelectMany((item, index) =>
		{
			var res = Enumerable.Repeat(item, 1);
			if (index < count - 1) return res.Append(value);
			return res;
		});
	}

	public static T MaxBy<T>(this IEnumerable<T> list, Func<T, float> selector)
	{
		// Aggregate throws on an empty sequence; on ties the earlier element is kept.
		return list.Aggregate((a, b) => selector(b) > selector(a) ? b : a);
	}

	public static T MinBy<T>(this IEnumerable<T> list, Func<T, float> selector)
	{
		return list.Aggregate((a, b) => selector(b) < selector(a) ? b : a);
	}
}
