/*
 * Stores WordMatchBase values by string key in a serialized dictionary on a singleton that does
 * not persist across scenes; SetCache overwrites any existing entry for the same key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WordMatch;

public class CacheManager : SingletonSceneMB<CacheManager>
{
    [SerializeField] StringStringDict cachedWords = new();
    [Serializable]
    public class StringStringDict : SerializedDictionary<string, WordMatchBase> { }
    public void SetCache(string key, WordMatchBase value)
    {
        cachedWords[key] = value;
    }
    public WordMatchBase GetCache(string key)
    {

        // A missing key returns the default value instead of throwing, so no IsCached check is
        // needed first.
        return cachedWords.GetValueOrDefault(key);
    }
    public void DeleteAllCache()
    {
        cachedWords.Clear();
    }
    public void DeleteCache(string key)
    {
        cachedWords.Remove(key);
    }
    public bool IsCached(string key)
    {
        return cachedWords.ContainsKey(key);
    }
}
