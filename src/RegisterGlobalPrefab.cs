/*
 * Before the first scene loads, instantiates every listed prefab as a scene-surviving object.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

public class RegisterGlobalPrefab : SingletonSO<RegisterGlobalPrefab>
{
    public List<GameObject> globalPrefabs;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Initialize()
    {
        I.InitializeLocal();
    }

    public void InitializeLocal()
    {
        foreach (var prefab in globalPrefabs)
        {
            // Each copy is marked DontDestroyOnLoad, so it persists across every later scene
            // change and is never re-created.
            Object.DontDestroyOnLoad(Instantiate(prefab));
        }
    }
}
