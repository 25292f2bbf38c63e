/*
 * Keeps one Unity ObjectPool of GameObjects per configured tag, built in SingletonStarted, and
 * hands out activated instances by tag, placed under a given parent or under this manager.
 */
using System;
using System.Collections.Generic;
using Core;
using UnityEngine;
using UnityEngine.Pool;

public class ObjectPoolManager : SingletonSceneMB<ObjectPoolManager>
{
    [Serializable]
    public class MyPool
    {
        public string tag;
        public GameObject prefab;
        /// <summary>
        /// Passed as defaultCapacity, which only sizes the pool's internal storage; instances are
        /// still created on first request.
        /// </summary>
        public int initSize;
    }

    [SerializeField] private List<MyPool> pools = new List<MyPool>();
    private readonly Dictionary<string, ObjectPool<GameObject>> _poolDict = new();

    protected override void SingletonStarted()
    {
        base.SingletonStarted();
        foreach (var pool in pools)
        {
            // A repeated tag replaces the earlier pool in the dictionary.
            _poolDict[pool.tag] =  new ObjectPool<GameObject>(
                createFunc: () => Instantiate(pool.prefab),
                actionOnGet: (obj) => obj.gameObject.SetActive(true),
                actionOnRelease: (obj) => obj.gameObject.SetActive(false),
                actionOnDestroy: (obj) => Destroy(obj.gameObject),
                collectionCheck: false,
                defaultCapacity: pool.initSize,
                maxSize: 20);
        }
    }

    public GameObject SpawnFromPool(string objectTag, Vector3 position = default, Quaternion rotation = default, Transform parent = null)
    {
        if (!_poolDict.ContainsKey(objectTag)) return null;
        var obj = _poolDict[objectTag].Get();
        obj.transform.SetPositionAndRotation(position, rotation);
        // A null parent falls back to this manager's transform; SetParent keeps the world position
        // set just before.
        obj.transform.SetParent(parent ? parent : transform);
        return obj;
    }
    
}
