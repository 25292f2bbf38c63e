/*
 * An in-memory key/value store on a ScriptableObject asset. Values are overwritten by key, missing
 * keys read as null, and Delete clears everything.
 */
using System;
using System.Collections.Generic;
using UnityAtoms;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "SaveData", menuName = "SaveData SO", order = 0)]
public class SaveDataSO : SerializedScriptableObject
{
    /// <summary>
    /// NonSerialized keeps this dictionary out of the asset, so its contents exist only at runtime.
    /// </summary>
    [NonSerialized]
    public Dictionary<string, object> State = new Dictionary<string, object>();

    public void Delete()
    {
        State.Clear();
    }

    public void SaveState(string key, object state)
    {
        State[key] = state;
    }

    public object LoadState(string key)
    {
        State.TryGetValue(key, out var value);
        return value;
    }
}
