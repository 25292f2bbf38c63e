/*
 * Delegates to the generator held in a TextGenSO asset. With cache off, each call generates anew.
 * With cache on, a result is stored under cacheKey in the shared cache manager and reused until
 * ResetCache deletes it; instances sharing a key share the stored value.
 */
using JetBrains.Annotations;
using UnityEngine;
using WordMatch;

namespace Core.Words.Generator
{
	public class PresetTextGenerator : ITextGenerator, ICacheable
	{
		public TextGenSO textGenSO;

		public bool cache = false;
		public string cacheKey = "";

		public WordMatchBase Generate()
		{
			if (!cache)
			{
				return textGenSO.generator.Generate();
			}

			if (!SingletonMB<CacheManager>.I.IsCached(cacheKey))
			{
				SingletonMB<CacheManager>.I.SetCache(cacheKey, textGenSO.generator.Generate());
			}

			return SingletonMB<CacheManager>.I.GetCache(cacheKey);
		}

		public void ResetCache()
		{
			SingletonMB<CacheManager>.I.DeleteCache(cacheKey);
		}

		public bool AlreadyPreprocessed => textGenSO.generator.AlreadyPreprocessed;

		public bool AlwaysShowDisplay => textGenSO.generator.AlwaysShowDisplay;
	}
}
