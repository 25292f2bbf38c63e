/*
 * Looks up a generator by key in the restaurant manager's table and falls back to its default when
 * the key is absent. The lookup runs again on every Generate and flag read.
 */
using JetBrains.Annotations;
using UnityEngine;
using WordMatch;

namespace Core.Words.Generator
{
	public class RestaurantTextGenerator : ITextGenerator
	{
		public string key = "";

		public WordMatchBase Generate()
		{
			return GetGenerator().Generate();
		}

		public ITextGenerator GetGenerator()
		{
			if (SingletonMB<RestaurantManager>.I.generators.TryGetValue(key, out var gen))
			{
				return gen;
			}

			return SingletonMB<RestaurantManager>.I.defaultGenerator;
		}

		public bool AlreadyPreprocessed => GetGenerator().AlreadyPreprocessed;

		public bool AlwaysShowDisplay => GetGenerator().AlwaysShowDisplay;
	}
}
