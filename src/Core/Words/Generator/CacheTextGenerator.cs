/*
 * Wraps another text generator so that its result is produced once per cache key and then reused
 * from the shared CacheManager until ResetCache deletes that key. The preprocessing and display
 * flags pass straight through to the wrapped generator.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using WordMatch;

namespace Core.Words.Generator
{
    public class CacheTextGenerator : ITextGenerator, ICacheable
    {
        /// <summary>
        /// Generators that share one key also share one cached result, whichever of them generated
        /// it first.
        /// </summary>
        public string cacheKey = "";
        [SerializeReference]
        public ITextGenerator generator;

        public WordMatchBase Generate()
        {
            if(!SingletonMB<CacheManager>.I.IsCached(cacheKey))
            {
                SingletonMB<CacheManager>.I.SetCache(cacheKey, generator.Generate());
            }
            return SingletonMB<CacheManager>.I.GetCache(cacheKey);
        }

        public void ResetCache()
        {
            SingletonMB<CacheManager>.I.DeleteCache(cacheKey);
        }

        public bool AlreadyPreprocessed => generator.AlreadyPreprocessed;

        public bool AlwaysShowDisplay => generator.AlwaysShowDisplay;
    }
}
